/*
 * Maps a bundle id or an app name to a display name through three fixed, case-insensitive tables
 * filled from TextTable. ResolveDisplayName first tries the bundle id table, then the alias table
 * with appName, then the alias table with fallbackName. Only when all three miss does it try the
 * decorated table with the two names, wrapping a hit between TextTable.aq() and TextTable.ar(). It
 * gives null when nothing matches.
 */
using System;
using System.Collections.Generic;
using Resources;

namespace AppleTvRemote
{
    internal static class AppNameResolver
    {
        /// <summary>
        /// Bundle id matches take precedence, so a known bundle id decides the result even when
        /// appName names another app.
        /// </summary>
        public static string ResolveDisplayName(string bundleId, string appName, string fallbackName)
        {
            string result;
            if (TryFind(NamesByBundleId, bundleId, out result) || TryFind(NamesByAlias, appName, out result) || TryFind(NamesByAlias, fallbackName, out result))
            {
                return result;
            }
            if (TryFind(DecoratedNames, appName, out result) || TryFind(DecoratedNames, fallbackName, out result))
            {
                return TextTable.aq() + result + TextTable.ar();
            }
            return null;
        }

        /// <summary>
        /// Null or blank keys never match. Other keys are trimmed first, so " x " finds x, and each
        /// table's comparer ignores case.
        /// </summary>
        private static bool TryFind(IDictionary<string, string> table, string key, out string value)
        {
            value = null;
            return !string.IsNullOrWhiteSpace(key) && table.TryGetValue(key.Trim(), out value);
        }

        /// <summary>
        /// Maps bundle id to display name. All three tables are built when the type is first used,
        /// so a duplicate key in any of them makes that first use throw.
        /// </summary>
        private static readonly IDictionary<string, string> NamesByBundleId = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { TextTable.CX(), TextTable.Cx() }, { TextTable.CY(), TextTable.Cy() },
            { TextTable.CZ(), TextTable.Cz() }, { TextTable.cA(), TextTable.ca() },
            { TextTable.cB(), TextTable.cb() }, { TextTable.cC(), TextTable.cc() },
            { TextTable.cD(), TextTable.cd() }, { TextTable.cE(), TextTable.ce() },
            { TextTable.aK(), TextTable.cF() }, { TextTable.cf(), TextTable.cG() },
            { TextTable.cg(), TextTable.cH() }, { TextTable.ch(), TextTable.cI() },
            { TextTable.ci(), TextTable.cJ() }, { TextTable.cj(), TextTable.cK() },
            { TextTable.ck(), TextTable.cL() }, { TextTable.cl(), TextTable.cM() },
            { TextTable.cm(), TextTable.cN() }, { TextTable.cn(), TextTable.cO() },
            { TextTable.co(), TextTable.cP() }, { TextTable.cp(), TextTable.cQ() },
            { TextTable.cq(), TextTable.cR() }, { TextTable.cr(), TextTable.cS() },
            { TextTable.cs(), TextTable.cT() }, { TextTable.ct(), TextTable.cU() },
            { TextTable.cu(), TextTable.cV() }, { TextTable.cv(), TextTable.cW() },
            { TextTable.cw(), TextTable.cX() }, { TextTable.cx(), TextTable.cY() }
        };

        /// <summary>
        /// Maps alias to display name; its values reuse those of NamesByBundleId, so an alias and
        /// its bundle id resolve to the same text, and several aliases can share one value.
        /// </summary>
        private static readonly IDictionary<string, string> NamesByAlias = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { TextTable.cy(), TextTable.Cx() }, { TextTable.cZ(), TextTable.Cx() },
            { TextTable.cz(), TextTable.Cy() }, { TextTable.DA(), TextTable.Cz() },
            { TextTable.Da(), TextTable.ca() }, { TextTable.DB(), TextTable.ca() },
            { TextTable.Db(), TextTable.ca() }, { TextTable.DC(), TextTable.cb() },
            { TextTable.Dc(), TextTable.cb() }, { TextTable.DD(), TextTable.cc() },
            { TextTable.Dd(), TextTable.cd() }, { TextTable.DE(), TextTable.ce() },
            { TextTable.De(), TextTable.cF() }, { TextTable.ak(), TextTable.cF() },
            { TextTable.DF(), TextTable.cG() }, { TextTable.Df(), TextTable.cG() },
            { TextTable.DG(), TextTable.cH() }, { TextTable.Dg(), TextTable.cH() },
            { TextTable.Cg(), TextTable.cI() }, { TextTable.CJ(), TextTable.cJ() },
            { TextTable.DH(), TextTable.cK() }, { TextTable.Dh(), TextTable.cL() },
            { TextTable.DI(), TextTable.cM() }, { TextTable.Di(), TextTable.cN() },
            { TextTable.DJ(), TextTable.cN() }, { TextTable.Dj(), TextTable.cO() },
            { TextTable.DK(), TextTable.cP() }, { TextTable.Dk(), TextTable.cQ() },
            { TextTable.DL(), TextTable.cR() }, { TextTable.Dl(), TextTable.cS() },
            { TextTable.DM(), TextTable.cT() }, { TextTable.Dm(), TextTable.cU() },
            { TextTable.DN(), TextTable.cV() }, { TextTable.Dn(), TextTable.cW() },
            { TextTable.DO(), TextTable.cX() }, { TextTable.Do(), TextTable.cY() }
        };

        /// <summary>
        /// Consulted only with the app name and fallback name, never with a bundle id; unlike the
        /// other two tables, its hits come back wrapped.
        /// </summary>
        private static readonly IDictionary<string, string> DecoratedNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { TextTable.DP(), TextTable.Dp() }, { TextTable.DQ(), TextTable.Dq() },
            { TextTable.DR(), TextTable.Dr() }, { TextTable.DS(), TextTable.Ds() },
            { TextTable.DT(), TextTable.Dt() }, { TextTable.DU(), TextTable.Du() },
            { TextTable.DV(), TextTable.Dv() }
        };
    }
}
