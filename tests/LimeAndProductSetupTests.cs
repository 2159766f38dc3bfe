/*
 * Checks the licence API and the product setup classes. A licence check must fail with a reason
 * given by both the error string and the error callback. A small ProductSetup document must
 * deserialise into arrays, a nested engine timeout and ordered name/value pairs.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using QIKLibrary.LIME;
using Xunit;

public class LimeAndProductSetupTests
{
    [Fact]
    public void TheLicenceClientStandInRefusesAndGivesTheReason()
    {
        string reason = null;
        // The callback stores the message, so the last assertion shows the message was pushed as
        // well as kept.
        LimeApi.ErrorCallback callback = message => reason = message;
        Assert.Equal(0, LimeApi.InitializeLime("user", Path.GetTempPath()));
        Assert.Equal(0, LimeApi.Lime_SetErrorCallback(callback));

        Assert.NotEqual(0, LimeApi.Lime_CheckLicense("product", "feature"));
        StringBuilder error = new StringBuilder(256);
        Assert.Equal(0, LimeApi.Lime_GetErrorString(error, error.Capacity));
        Assert.Contains("Lime_CheckLicense", error.ToString());
        Assert.Equal(error.ToString(), reason);
        // Unregistered so that later calls don't reach this test's closure.
        LimeApi.Lime_SetErrorCallback(null);
    }

    [Fact]
    public void ProductSetupIsReadWithXmlSerializer()
    {
        string xml = "<ProductSetup xmlns='http://tempuri.org/ProductConfig.xsd'>"
            + "<Product><ProductName>A</ProductName><Configuration><Name>Cal</Name>"
            + "<Engine><EngineName>E</EngineName><TestTimeoutSeconds>30</TestTimeoutSeconds></Engine>"
            + "<TechnologySpecificGV><GV><Name>Band</Name><Value>1</Value></GV><GV><Name>Ch</Name><Value>2</Value></GV></TechnologySpecificGV>"
            + "</Configuration></Product><Product><ProductName>B</ProductName></Product></ProductSetup>";
        ProductSetup setup = (ProductSetup)new XmlSerializer(typeof(ProductSetup)).Deserialize(new StringReader(xml));

        // Product B has no Configuration, which shows that the optional part may be left out.
        Assert.Equal(new[] { "A", "B" }, System.Array.ConvertAll(setup.Product, p => p.ProductName));
        ConfigurationType configuration = setup.Product[0].Configuration[0];
        Assert.Equal(30, configuration.Engine.TestTimeoutSeconds);
        Assert.Equal("Ch", configuration.TechnologySpecificGV[1].Name);
        Assert.Equal("2", configuration.TechnologySpecificGV[1].Value);
    }
}
