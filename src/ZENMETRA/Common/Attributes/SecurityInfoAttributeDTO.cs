/*
 * Checks that an application's security identity is complete. CheckIsValid tests SecurityId,
 * SecuritySecret, Product and Description in that order and throws an exception carrying the
 * translated message for the first one not assigned. It returns true only when all four are
 * present and never returns false.
 */
using ZENMETRA.Common.Localization.Resource;
using ZENMETRA.Common.Utils.Extensions;
using System;

namespace ZENMETRA.Common.Attributes
{
    internal class SecurityInfoAttributeDTO
    {
        public Guid? SecurityId { get; set; }
        public Guid? SecuritySecret { get; set; }

        public string Product { get; set; }
        public string Description { get; set; }

        public bool CheckIsValid()
        {
            if (SecurityId.NotAssigned())
            {
                throw new Exception(Translator.Translate(ResourceEnum.ApplicationIDNotFound).Value);
            }

            if (SecuritySecret.NotAssigned())
            {
                throw new Exception(Translator.Translate(ResourceEnum.ApplicationSecretKeyNotFound).Value);
            }

            if (Product.NotAssigned())
            {
                throw new Exception(Translator.Translate(ResourceEnum.TitleNotFound).Value);
            }

            if (Description.NotAssigned())
            {
                throw new Exception(Translator.Translate(ResourceEnum.DescriptionAttrNotFound).Value);
            }

            return true;
        }
    }
}
