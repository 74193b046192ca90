/*
 * Selects which concrete class TSPAlgorithm.GetTSPAlgorithm creates.
 */
namespace FlightPlanTester.TSPAlgorithms
{
    public enum TSPAlgorithmType
    {
        Type1,
        Type2,
        Type3
    }
}
