/*
 * Marker for the JSON null node; it declares no members.
 */
namespace ValueModel
{
    public interface IJsonNull
    {
    }
}
