/*
 * Eleven initialization actions, none of them given an explicit value.
 */
namespace SAML;

internal enum InitAction
{
    INIT,
    INITAUTO,
    ADDUSER,
    UPDATE,
    UPDATE_JS,
    UPDATE_SSO,
    RESET,
    REVERT,
    REFRESH,
    REFRESHAUTO,
    IGNORE
}
