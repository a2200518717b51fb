/*
 * Checks that synchronizing a parsed save with a template keeps the save's own values and adds
 * what the save lacks: missing keys, missing array entries and nested objects, all with the
 * template's values.
 */
using SimpleJSON;
using Xunit;

public class JsonSchemasMismatchResolverTests
{
    [Fact]
    public void SaveWithMissingKeysIsBroughtUpToItsTemplate()
    {
        JSONNode save = JSON.Parse("{\"tutorialStep\":5,\"gameLevels\":[{\"stars\":2}]}");
        JSONNode template = JSON.Parse("{\"tutorialStep\":0,\"zeroStep\":0,\"gameLevels\":[{\"stars\":0,\"activated\":0},{\"stars\":0,\"activated\":0}],\"boosters\":{\"count\":3}}");

        new JsonSchemasMismatchResolver().SynchronizeNodeWithTemplate(save, template);

        Assert.Equal(5, save["tutorialStep"].AsInt);
        Assert.Equal(0, save["zeroStep"].AsInt);
        // The save's one level is padded to the template's two, and its existing level gains the
        // missing "activated" key.
        Assert.Equal(2, save["gameLevels"].Count);
        Assert.Equal(2, save["gameLevels"][0]["stars"].AsInt);
        Assert.True(save["gameLevels"][0]["activated"].IsNumber);
        Assert.Equal(3, save["boosters"]["count"].AsInt);
    }
}
