namespace KIuko76NuldxDEId3WK
{
    public interface IJsonObject
    {
    }
}
