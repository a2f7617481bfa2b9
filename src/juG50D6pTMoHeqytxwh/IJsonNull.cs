namespace juG50D6pTMoHeqytxwh
{
    public interface IJsonNull
    {
    }
}
