/*
 * Lets a JSON node expose its true or false value.
 */
namespace ValueModel
{
    public interface IJsonBoolean
    {
        bool Value { get; }
    }
}
