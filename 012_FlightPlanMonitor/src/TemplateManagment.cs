/*
 * Picks the editing control for a leg from the leg's runtime type name and returns it as a
 * LegTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using FlightPlan;


namespace FlightPlanMonitor
{
	/// <summary>
	/// Summary description for TemplateManagment.
	/// </summary>
	static class TemplateManagment {

		public static FlightPlanMonitor.LegTemplate GetTemplate(FlightPlan.Leg leg)
		{
			// Matching is on the exact full type name, so a subclass of a listed leg type falls to
			// default and yields null.
			switch(leg.GetType().ToString())
			{
				case "FlightPlan.IFLeg": 
					return new IFLegTemplate((FlightPlan.IFLeg)leg);
					
				case "FlightPlan.DFLeg": 
					return new DFLegTemplate((FlightPlan.DFLeg)leg);
				

				case "FlightPlan.TFLeg": 
					return new TFLegTemplate((FlightPlan.TFLeg)leg);
					
				case "FlightPlan.IntersectionLeg": 
					return new IntersectionLegTemplate((FlightPlan.IntersectionLeg)leg);
					
				case "FlightPlan.IterativeLeg": 
					return new IterativeLegTemplate((FlightPlan.IterativeLeg)leg);
					
				case "FlightPlan.BasicScan": 
					return new BasicScanTemplate((FlightPlan.BasicScan)leg);
					
				// Fix legs get no template: break leads to the null return after the switch, so
				// callers must handle null.
				case "FlightPlan.Fix": 
					break;
				case "FlightPlan.HFLeg": 
					return new HFLegTemplate((FlightPlan.HFLeg)leg);
					
				case "FlightPlan.RFLeg": 
					return new RFLegTemplate((FlightPlan.RFLeg)leg);
					
				case "FlightPlan.ScanPoint": 
					return new ScanPointTemplate((FlightPlan.ScanPoint)leg);					
					
				default:
					return null;
					
			}
			return null;
		}


	}
}
