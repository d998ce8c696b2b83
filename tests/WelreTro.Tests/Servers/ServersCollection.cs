using Xunit;

namespace WelreTro.Tests.Servers
{
    [CollectionDefinition("Servers")]
    public class ServersCollection : ICollectionFixture<StandInFixture>
    {
    }
}
