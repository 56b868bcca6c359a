
/*
 * Case ratings run from Excellent at 5 down to VeryPoor at 1, so a higher value means better.
 */
namespace DralaTec.Models
{
    public enum CaseRating
    {
        Excellent = 5,
        Good = 4,
        Satisfactory = 3,
        Poor = 2,
        VeryPoor = 1
    }
}
