namespace gt8eeK6S6DhvjXmhcdx
{
    public interface IJsonBoolean
    {
        bool Value { get; }
    }
}
