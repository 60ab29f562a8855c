/*
 * Declares a single trailer field value, TrailerFieldBC, fixed at zero.
 */
namespace ZalneRio
{
    public enum TrailerFieldType
    {
        TrailerFieldBC = 0
    }
}
