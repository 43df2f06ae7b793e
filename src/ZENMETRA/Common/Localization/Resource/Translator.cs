using System;
using ZENMETRA.Common.Localization.ResourcePool;

namespace ZENMETRA.Common.Localization.Resource
{
    /// <summary>
    /// Wraps TranslateLazy for ResourceEnum keys. Nothing is looked up until Value is read, so the
    /// language current at that moment applies.
    /// </summary>
    internal static class Translator
    {
        /// <summary>
        /// ot: N0006598 Bu metod ile Localize edilmesini istediğiniz stringi direk öteleyebiliyorsunuz, mesela;
        ///                     "12345".TranslateLazy()
        ///                 diyerek çeviri map'indeki 12345 numaralı error'un çevrisini class import etmeden alabilirsiniz. 19.10.2017
        /// </summary>
        /// <param name="key"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Lazy<string> Translate(this ResourceEnum key, bool showErrCodeIfExists = true, params object[] args)
        {
            return key.TranslateLazy(showErrCodeIfExists, args);
        }
    }
}
