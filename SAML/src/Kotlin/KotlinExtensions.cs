/*
 * Let returns the block's result on self; Also just runs it.
 */
namespace Kotlin;

static class KotlinExtensions {
    internal static R Let<T, R>(this T self, Func<T, R> block) => block(self);
    internal static void Also<T>(this T self, Action<T> block) => block(self);
}
