using System.Security.Cryptography;
using BWC.In.Car.Bluetooth;
using BWC.In.Car.ComponentConfiguration;
using BWC.In.Car.ComponentConfiguration.Model;
using BWC.In.Car.Models;
using BWC.In.Car.Validation;
using Microsoft.Extensions.Logging.Abstractions;

namespace BWC.In.Car.Tests;

/// <summary>The rules the jobs rest on: the beacon payload, the validators and the server configuration.</summary>
public class RuleTests
{
    [Fact]
    public void TheBeaconPayloadCarriesTheUuidTimeBadTimeFlagAndHash()
    {
        var uuid = "01234567-89ab-cdef-0123-456789abcdef";
        // The beacon uses the UUID's 16 bytes in reverse order, so this UUID gives EF CD AB 89 67
        // 45 23 01 first.
        var uuidBytes = Convert.FromHexString(uuid.Replace("-", "")).Reverse().ToArray();
        BluetoothHelper.BadTimeFlag = 1;
        var payload = BluetoothHelper.GetBeaconPayloadWithoutHeader(uuid, new DateTime(2022, 1, 2));
        // The flag is static, so it is reset right after the call to keep other payloads
        // unaffected.
        BluetoothHelper.BadTimeFlag = 0;

        // 24 bytes: 2 version bytes, 8 UUID bytes, 4 bytes of seconds, the flag, 5 zero bytes and
        // a 4-byte hash.
        Assert.Equal(24, payload.Length);
        Assert.Equal(new byte[] { 0x00, 0x02 }, payload[..2]);
        Assert.Equal(uuidBytes[..8], payload[2..10]);
        Assert.Equal(new byte[] { 0, 1, 0x51, 0x80 }, payload[10..14]); // 86400 s, big-endian
        Assert.Equal(1, payload[14]);
        Assert.Equal(new byte[5], payload[15..20]);

        // The hash covers six fixed header bytes, the version, all 16 reversed UUID bytes although
        // only 8 are sent, and the time, flag and zero bytes. Its key is the SHA-256 of the
        // reversed UUID, and only the first 4 bytes of the HMAC are kept.
        var signed = new byte[] { 28, 0xFF, 91, 13, 0x00, 0x02 }.Concat(uuidBytes).Concat(payload[10..20]).ToArray();
        var hash = new HMACSHA256(SHA256.HashData(uuidBytes)).ComputeHash(signed)[..4];
        Assert.Equal(hash, payload[20..]);
    }

    [Fact]
    public void AnActionGroupNameIsRequiredShortPlainTrimmedAndUnique()
    {
        var validator = new GPIOValidator(new List<string> { "Front" });
        bool Valid(string name) => validator.Validate(new GPIOActionModel { ActionName = name }).IsValid;

        Assert.True(Valid("Rear cameras 2"));
        Assert.False(Valid(""));
        Assert.False(Valid(null));
        // 31 characters are too many. A hyphen and leading or trailing spaces are refused, and
        // Front is taken by the list given to the validator.
        Assert.False(Valid(new string('a', 31)));
        Assert.False(Valid("Rear-cameras"));
        Assert.False(Valid(" Rear"));
        Assert.False(Valid("Rear "));
        Assert.False(Valid("Front"));
    }

    [Fact]
    public void ASystemUuidMustBeAGuid()
    {
        var validator = new SystemUuidValidator();

        Assert.True(validator.Validate("01234567-89ab-cdef-0123-456789abcdef").IsValid);
        Assert.True(validator.Validate("{01234567-89ab-cdef-0123-456789abcdef}").IsValid);
        // Validation() returns a function that yields the error messages for a value; a truncated
        // GUID gives exactly the invalid message.
        Assert.Equal(new[] { Common.StringConstants.SystemUUIDInvalidMessage }, validator.Validation()("01234567-89ab-cdef-0123"));
        Assert.False(validator.Validate("").IsValid);
    }

    [Fact]
    public void TheServerConfigurationIsValidOnlyWithEveryRegistryValue()
    {
        var service = new ConfigurationService(new RegistryService(NullLogger<RegistryService>.Instance));
        var registry = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        var key = Guid.NewGuid();
        // Keys are the key paths as the code writes them, with backslashes doubled for JSON; with
        // $$, only double braces interpolate.
        File.WriteAllText(registry, $$"""
            { "{{Common.StringConstants.RegistryBaseAddress.Replace(@"\", @"\\")}}": { "PortNumberBase": 29300, "ExternalApiPublicCertificatePath": "server.cer", "ComponentCertPath": "component.pfx" },
              "{{Common.StringConstants.RegistryProtectedAddress.Replace(@"\", @"\\")}}": { "ExternalApiKey": "{{key}}" } }
            """);
        var previous = Environment.GetEnvironmentVariable("REGISTRY_STUB_FILE");
        Environment.SetEnvironmentVariable("REGISTRY_STUB_FILE", registry);
        try
        {
            var configuration = service.GetACSServerConfiguration();
            Assert.Equal(key, configuration.ExternalApiKey);
            Assert.Equal(29300, configuration.PortNumberBase);
            Assert.Equal("server.cer", configuration.ExternalApiPublicCertificatePath);
            Assert.True(service.ValidateServerConfiguration(configuration));
        }
        finally
        {
            Environment.SetEnvironmentVariable("REGISTRY_STUB_FILE", previous);
        }

        // Builds a configuration with every value set, then blanks one, so each assert below tests
        // a single missing value.
        Configuration Without(Action<Configuration> remove)
        {
            var configuration = new Configuration { ExternalApiKey = key, PortNumberBase = 1, ExternalApiPublicCertificatePath = "a", ComponentCertPath = "b" };
            remove(configuration);
            return configuration;
        }

        Assert.False(service.ValidateServerConfiguration(Without(c => c.ExternalApiKey = null)));
        Assert.False(service.ValidateServerConfiguration(Without(c => c.PortNumberBase = null)));
        Assert.False(service.ValidateServerConfiguration(Without(c => c.ExternalApiPublicCertificatePath = "")));
        Assert.False(service.ValidateServerConfiguration(Without(c => c.ComponentCertPath = "")));
    }
}
