/*
 * Marker for JSON nodes that hold other nodes; declares no members.
 */
namespace ValueModel
{
    public interface IJsonContainer
    {
    }
}
