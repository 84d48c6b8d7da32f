using Xunit;

public class GhostRecordTests
{
    [Fact]
    public void GhostRecordTextSurvivesZipAndUnzip()
    {
        string json = "{\"driftScore\":{\"10\":120,\"20\":80},\"rotationsY\":[90.0]}";
        string zipped = GZIP.Zip(json);
        Assert.NotEqual(json, zipped);
        Assert.Equal(json, GZIP.Unzip(zipped));
    }
}
