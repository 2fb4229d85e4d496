namespace SAML;

internal enum InitAction
{
    INIT,
    ADDUSER,
    UPDATE,
    UPDATE_JS,
    UPDATE_SSO,
    RESET,
    REVERT,
    IGNORE
}
