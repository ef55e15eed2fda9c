/*
 * Declares three scale identifiers, x1 through x3, with no logic.
 */
namespace Stimulsoft.Ultimate.Setup
{

    public enum SystemScaleID
    {
        x1,
        x2,
        x3
    }

}
