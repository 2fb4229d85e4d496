/*
 * The two HTTP bindings a SAML message can travel over: redirect or POST.
 */
namespace SAML;

public enum BindingMethod
{
    REDIRECT,
    POST
}
