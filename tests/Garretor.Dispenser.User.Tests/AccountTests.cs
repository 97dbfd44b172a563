/*
 * xUnit tests for account setup, snowflake IDs and DES encryption. The class is its own
 * IAppBuilder with an empty configuration, so AddAccount is called on the test instance itself.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using Garretor.App;
using Garretor.Distributed.ID;
using Garretor.User;
using Garretor.User.Entities.User;
using Garretor.User.Extensions;

using Microsoft.Extensions.Configuration;
using Xunit;

namespace Garretor.Dispenser.User.Tests
{
    public class AccountTests : IAppBuilder
    {
        public IConfiguration GetConfiguration()
        {
            return new ConfigurationBuilder().Build();
        }

        [Fact]
        public async Task AddAccount()
        {
            // Each run works in a new empty temporary folder, so anything written relative to the
            // working directory starts fresh.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            IUserManager userManager = null;
            var called = false;
            // AddAccount must return its receiver and invoke the optional callback.
            Assert.Same(this, this.AddAccount(ref userManager, "D1", x => called = true));
            Assert.True(called);
            var manager = Assert.IsType<GlobalUserManager>(userManager);
            Assert.Equal("D1", manager.DeviceNo);
            // A second call for the same device is expected to leave two users in total, and only
            // one with UserCard "garretor".
            this.AddAccount(ref userManager, "D1");
            Assert.Equal(2, await manager.UserRepository.GetCountAsync<UserEntity>(x => true));
            Assert.Equal(1, await manager.UserRepository.GetCountAsync<UserEntity>(x => x.UserCard == "garretor"));
        }

        [Fact]
        public void SnowFlakeIds()
        {
            // Bits 1, 2 and 41 leave 63-44 = 19 sequence bits, and each of the 99,999 IDs must
            // exceed the one before it.
            var generator = new SnowFlakeIDGenerator(0, 0, 1, 2, 41, 1612227600000L);
            var ids = Enumerable.Range(0, 99999).Select(x => generator.NextId()).ToList();
            Assert.True(ids.Zip(ids.Skip(1)).All(x => x.First < x.Second));
        }

        [Fact]
        public void DesEncrypt()
        {
            var encrypted = EncryptExtension.DesEncrypt("a", "12345678");
            Assert.Equal(encrypted, EncryptExtension.DesEncrypt("a", "12345678"));
            // The characters '8' and '9' differ only in the low bit, which DES treats as parity,
            // so the key is in effect unchanged and the different output comes from the IV.
            Assert.NotEqual(encrypted, EncryptExtension.DesEncrypt("a", "12345679"));
            Assert.NotEqual("a", encrypted);
        }
    }
}
