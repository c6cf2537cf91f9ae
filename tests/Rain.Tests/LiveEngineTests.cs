/*
 * Checks that three engine classes in Rain.Live refuse construction when Rain.LiveSDK.dll cannot
 * be loaded. Rain.Live, the test assembly and the xunit assemblies are copied into a new temp
 * folder, and a second application domain is rooted there so assembly probing cannot find the SDK.
 * EngineFactory is created inside that domain, so each Create call runs there and only the result
 * string comes back.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace Rain.Tests
{
    public class LiveEngineTests
    {
        /// <summary>
        /// Creates each engine from a copy of Rain.Live.dll in a folder without Rain.LiveSDK.dll,
        /// in an application domain of that folder, and gives what the constructor threw.
        /// </summary>
        public class EngineFactory : MarshalByRefObject
        {
            public string Create(string typeName)
            {
                try
                {
                    // Activator.CreateInstance wraps a constructor's exception in
                    // TargetInvocationException, so the catch below reports the inner one. Any
                    // other failure, such as an unknown type name, propagates to the test.
                    Activator.CreateInstance(Assembly.Load("Rain.Live").GetType(typeName));
                    return "created";
                }
                catch (TargetInvocationException ex)
                {
                    return ex.InnerException.GetType().Name + ": " + ex.InnerException.Message;
                }
            }
        }

        [Fact]
        public void EnginesAreRefusedWithoutTheSdkAssembly()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // CodeBase is a URI, so LocalPath turns it into a file path for the folder that holds
            // the built assemblies.
            string here = Path.GetDirectoryName(new Uri(typeof(LiveEngineTests).Assembly.CodeBase).LocalPath);
            foreach (string file in new[] { "Rain.Live.dll", "Rain.Tests.dll", "xunit.assert.dll", "xunit.core.dll", "xunit.abstractions.dll" })
            {
                File.Copy(Path.Combine(here, file), Path.Combine(dir, file));
            }
            AppDomain domain = AppDomain.CreateDomain("without-sdk", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                // The domain loads EngineFactory by file path and returns a proxy, which works
                // because the class derives from MarshalByRefObject.
                var factory = (EngineFactory)domain.CreateInstanceFromAndUnwrap(Path.Combine(dir, "Rain.Tests.dll"), typeof(EngineFactory).FullName);
                Assert.Equal("NotSupportedException: Agora is not supported.", factory.Create("Rain.Live.Agora.RainAgoraRtcEngine"));
                Assert.Equal("NotSupportedException: Kwai is not supported.", factory.Create("Rain.Live.Kwai.RainKwaiRtcEngine"));
                Assert.Equal("NotSupportedException: TRTC is not supported.", factory.Create("Rain.Live.Tencent.RainTencentRtcCloud"));
            }
            finally
            {
                // The domain is unloaded first so its loaded assemblies are released before the
                // folder is deleted.
                AppDomain.Unload(domain);
                Directory.Delete(dir, true);
            }
        }
    }
}
