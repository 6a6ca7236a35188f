using Xunit;
namespace LPWAS.Tests {
    public class Smoke { [Fact] public void Runs() { Assert.True(true); } }
}
