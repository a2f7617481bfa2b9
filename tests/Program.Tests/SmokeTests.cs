using Hashing;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void Md5()
    {
    }
}
