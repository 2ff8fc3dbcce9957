/*
 * Runs the demo project's key generator through ALGWorker.execALG and inspects the returned code,
 * the error text and the keys.
 */
using DraleLia;
using MelriRa;
using Xunit;

namespace ActivationServer.Tests
{
    /// <summary>The project's key generator (stand-in) run the way the activation runs it: ALGWorker.execALG
    /// through LPWASALGInterface, in the project's generator directory.</summary>
    [Collection("engine")]
    public class GeneratorTests
    {
        /// <summary>
        /// Looks up DemoProject in the loaded configuration and passes its generator path, program
        /// and configuration with the module, customer name and installation code. Keys and error
        /// text come back through the ref arguments.
        /// </summary>
        private static int Generate(string module, string name, string instcode, ref ALGkeys keys, ref string error)
        {
            WebProject prj = ASConfiguration.Projects.findProject("DemoProject");
            return new ALGWorker().execALG(prj.GeneratorPath, prj.GeneratorApp, prj.GeneratorConfig, module, name, instcode, 1, ref keys, ref error);
        }

        [Fact]
        public void TwoOrdersGiveTwoKeys()
        {
            ALGkeys a = new ALGkeys(), b = new ALGkeys();
            string error = "";
            Assert.Equal(0, Generate("DEMO01", "Customer A", "HW1", ref a, ref error));
            Assert.Equal(0, Generate("DEMO01", "Customer B", "HW1", ref b, ref error));
            ALGkey ka = Assert.IsType<ALGkey>(Assert.Single(a)), kb = Assert.IsType<ALGkey>(Assert.Single(b));
            Assert.Equal("DEMO01", ka.ModuleID);
            Assert.Equal("Demo Module", ka.Modulename);
            Assert.NotEqual("", ka.TheKey);
            Assert.NotEqual(ka.TheKey, kb.TheKey);
        }

        [Fact]
        public void AnUnknownModuleIsRefused()
        {
            ALGkeys keys = new ALGkeys();
            string error = "";
            // An unknown module returns 3013 with its message and adds no key.
            Assert.Equal(3013, Generate("NOPE01", "Customer A", "HW1", ref keys, ref error));
            Assert.Equal("loading of module failed", error);
            Assert.Empty(keys);
        }
    }
}
