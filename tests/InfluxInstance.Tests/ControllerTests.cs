/*
 * Checks two things Em2sStartup relies on: InfluxFeatureControllerProvider leaves exactly the
 * listed controllers, and the OpenAPI document names operations by the camel-cased action name.
 * SomethingController is the listed one; OtherController is a second controller the provider must
 * drop.
 */
using System.Reflection;
using System.Threading.Tasks;
using FendaVia.Influx.Instance.WebServices;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace FendaVia.Influx.Instance.Tests
{
    public class ControllerTests
    {
        [Fact]
        public void OnlyTheListedControllerIsExposedOnce()
        {
            TypeInfo listed = typeof(SomethingController).GetTypeInfo();
            var manager = new ApplicationPartManager();
            manager.ApplicationParts.Add(new AssemblyPart(typeof(SomethingController).Assembly));
            // The standard provider runs first and adds both controllers of this assembly; the
            // Influx provider, added after it, must leave only the listed one.
            manager.FeatureProviders.Add(new ControllerFeatureProvider());
            // Listed twice, so the result also shows duplicates are dropped.
            manager.FeatureProviders.Add(new InfluxFeatureControllerProvider(new[] { listed, listed }));
            var feature = new ControllerFeature();

            manager.PopulateFeature(feature);

            Assert.Equal(new[] { listed }, feature.Controllers);
        }

        [Fact]
        public async Task OpenApiOperationIdIsTheCamelCasedActionName()
        {
            using IHost host = await TestInstance.StartAsync(services => services.AddControllers()
                .ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(
                    new InfluxFeatureControllerProvider(new[] { typeof(SomethingController).GetTypeInfo() }))));

            // NSwag's default document path, served by UseOpenApi.
            string document = await host.GetTestClient().GetStringAsync("/swagger/v1/swagger.json");

            // GetSomething becomes getSomething.
            Assert.Contains("\"operationId\": \"getSomething\"", document);
        }
    }

    [Route("something")]
    public class SomethingController : ControllerBase
    {
        [HttpGet]
        public string GetSomething()
        {
            return "something";
        }
    }

    public class OtherController : ControllerBase
    {
    }
}
