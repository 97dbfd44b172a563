/*
 * Demo run: builds an App whose configuration is empty, has AddAccount fill userManager for device
 * "DEV-001", then prints the manager, its device number and its user count.
 */
#:project ../src/Garretor.Dispenser.User
#:property PublishAot=false
#:property Nullable=disable
using Garretor.App;
using Garretor.User;
using Garretor.User.Entities.User;
using Microsoft.Extensions.Configuration;

IUserManager userManager = null;
new App().AddAccount(ref userManager, "DEV-001");
var manager = (GlobalUserManager)userManager;
Console.WriteLine($"{manager} {manager.DeviceNo} {manager.UserRepository.GetCountAsync<UserEntity>(x => true).Result} users");

class App : IAppBuilder
{
    public IConfiguration GetConfiguration() => new ConfigurationBuilder().Build();
}
