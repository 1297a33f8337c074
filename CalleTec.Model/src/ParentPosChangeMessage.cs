/*
 * An empty class; an instance carries nothing beyond its type.
 */
namespace CalleTec.Model
{
    public class ParentPosChangeMessage
    {
    }
}
