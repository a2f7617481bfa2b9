/*
 * Marker for JSON object nodes; it declares no members itself.
 */
namespace ValueModel
{
    public interface IJsonObject
    {
    }
}
