using Xunit;

namespace EVDERIX.Tests.Support
{
    public static class ModuleInfo
    {
        /// <summary>GET_INFO answers this id and name, and this device type unless it is null (then none).</summary>
        public static void AssertInfo(string id, string nome, string deviceType)
        {
            var info = Modules.Execute(id, "GET_INFO");
            Assert.Equal(new[] { id, nome }, new[] { info["id"], info["nome"] });
            Assert.Equal(deviceType, info.Xml.SelectSingleNode("//result[@name='deviceType']")?.InnerText);
        }
    }
}
