/*
 * Singleton that maps a leg to the generator that turns it into waypoints, according to the
 * configured navigation capability. The FO_DF and FB_TF selectors cover only a few leg types.
 * Every other type falls back to the unspecified mapping, and a leg matched by none of them raises
 * an exception.
 */
using System;
using log4net;

using FlightPlan;

namespace FPManager
{
    /// <summary>
    /// The remoting Synchronization attribute on a ContextBoundObject makes the runtime serialize
    /// calls into instances of this class.
    /// </summary>
    [System.Runtime.Remoting.Contexts.Synchronization]
    public class WpGenerationLegFactory : ContextBoundObject
    {
        private static WpGenerationLegFactory instance = null;

        private WpGenerationLegFactory()
        {
        }

        public static WpGenerationLegFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WpGenerationLegFactory();
                }
                return instance;
            }
        }

        private LegWpGen SelectUnspecGeneratorLeg(Leg l)
        {
            LegWpGen ret = null;

            if (l is IFLeg) ret = new IFLegWpGen(l);
            else if (l is DFLeg) ret = new DFLegWpGen(l);
            else if (l is TFLeg) ret = new FBTF_TFLegWpGen(l);
            else if (l is RFLeg) ret = new FBTF_RFLegWpGen(l);
            else if (l is HFLeg) ret = new HFLegWpGen(l);
            else if (l is IntersectionLeg) ret = new IntersectionLegWpGen(l);
            else if (l is IterativeLeg) ret = new IterativeLegWpGen(l);
            else if (l is BasicScan) ret = new BasicScanWpGen(l);
            else if (l is ScanPoint) ret = new ScanPointWpGen(l);

            return ret;
        }

        /// <summary>
        /// Covers only TF and RF legs. Example: under FO_DF a DF leg gets null here and then
        /// DFLegWpGen through the fallback below.
        /// </summary>
        private LegWpGen SelectFODFGeneratorLeg(Leg l)
        {
            LegWpGen ret = null;

            if (l is TFLeg) ret = new FODF_TFLegWpGen(l);
            else if (l is RFLeg) ret = new FODF_RFLegWpGen(l);

            return ret;
        }

        /// <summary>
        /// Covers TF, DF and RF legs. Other types fall back to the unspecified mapping.
        /// </summary>
        private LegWpGen SelectFBTFGeneratorLeg(Leg l)
        {
            LegWpGen ret = null;

            if (l is TFLeg) ret = new FBTF_TFLegWpGen(l);
            else if (l is DFLeg) ret = new FBTF_DFLegWpGen(l);
            else if (l is RFLeg) ret = new FBTF_RFLegWpGen(l);

            return ret;
        }

        /// <summary>
        /// The selectors test leg types in sequence with "is", so the first matching type decides
        /// which generator is created.
        /// </summary>
        public LegWpGen GetGeneratorLeg(Leg l)
        {
            LegWpGen ret = null;

            switch (WpGenParameters.Instance.VasCapability)
            {
                case WpGenParameters.VasNavCapability.FO_DF:
                    ret = SelectFODFGeneratorLeg(l);
                    break;
                case WpGenParameters.VasNavCapability.FB_TF:
                    ret = SelectFBTFGeneratorLeg(l);
                    break;
                default:
                    ret = SelectUnspecGeneratorLeg(l);
                    break;
            }

            // l can be a base-level leglist, as TFLeg in fodf,
            // fall back to unspecified generation.
            if (ret == null)
                ret = SelectUnspecGeneratorLeg(l);

            if (ret == null)
                throw new NotSupportedException("The leg type " + l.GetType().ToString() + " is not recognized.");

            return ret;
        }
    }
}
