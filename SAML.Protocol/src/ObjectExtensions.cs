/*
 * Extension helpers that pass any value to a delegate, returning its result or nothing.
 */
using System;

internal static class ObjectExtensions
{
    internal static R Let<T, R>(this T self, Func<T, R> block)
    {
        return block(self);
    }

    /// <summary>
    /// Returns void, so calls cannot be chained.
    /// </summary>
    internal static void Also<T>(this T self, Action<T> block)
    {
        block(self);
    }
}
