/*
 * Contractor ratings: timeliness is Met at 1 or NotMet at 0, and quality runs from Excellent at 5
 * down to VeryPoor at 1.
 */
using DralaTec.Attributes;
using Newtonsoft.Json;

namespace DralaTec.Models
{
    public enum WorkContractorTimeliness
    {
        Met = 1,
        NotMet = 0
    }

    public enum WorkContractorQualityOfWork
    {
        Excellent = 5,
        Good = 4,
        Satisfactory = 3,
        Poor = 2,
        VeryPoor = 1
    }
}
