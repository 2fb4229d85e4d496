/*
 * Routes a SAML response to the identity-provider profile that issued its request, using the index
 * letter at the start of InResponseTo. A missing, wrongly sized or out-of-range ID throws
 * InvalidDocumentException.
 */
using SAML.Protocol.Proxy;

namespace SAML.Protocol.Extension;

public static class StatusResponseTypeExtension
{
    internal static IdpProfile VerifyAndSelectProfile(
        this StatusResponseType response,
        IList<IdpProfile> profiles,
        out int idpIndex)
    {
        string id = response.InResponseTo ?? throw new InvalidDocumentException(
                "Response doesn't contain a request ID.");
        int? idpIndexOrNull = SamlBaseTypeExtension.VerifyId(id);
        if (idpIndexOrNull == null)
        {
            throw new InvalidDocumentException(
                $"Response doesn't have a well-formed request ID ({id}). " +
                "The request may not originate from this application.");
        }

        idpIndex = idpIndexOrNull.Value;
        // Example: "c" plus 32 hex digits gives 2, which is valid only with at least three
        // profiles; a first character below 'a' gives a negative index.
        if (idpIndex < 0 || idpIndex >= profiles.Count)
        {
            throw new InvalidDocumentException(
                $"Response doesn't have a well-formed request ID ({id}). " +
                "The request may not originate from this application.");
        }

        return profiles[idpIndex];
    }
}
