/*
 * Round-trips the bundle table through `ToJson` and `Serialize`, and checks the empty-table and
 * duplicate-path cases.
 */
using System;
using System.Collections.Generic;
using Xunit;

// J21, the manifest part: the JSON that AssetsBundleManifest writes and reads.
public class ManifestTests
{
    [Fact]
    public void ToJsonOfTwoEntriesReadsBackIntoTheSameTable()
    {
        var manifest = new AssetsBundleManifest();
        manifest.ResHashValues["Model/ball.assetbundle"] = new AssetsBundleManifest.BundleInfo("abc", 12);
        // 3456789012 is above int's 2147483647, so this checks that sizes survive the round trip
        // as 64-bit values.
        manifest.ResHashValues["UI/atlas.assetbundle"] = new AssetsBundleManifest.BundleInfo("def", 3456789012);

        var read = new AssetsBundleManifest();
        read.Serialize(manifest.ToJson());

        Assert.Equal(2, read.ResHashValues.Count);
        Assert.Equal("abc", read.ResHashValues["Model/ball.assetbundle"].hash);
        Assert.Equal(12, read.ResHashValues["Model/ball.assetbundle"].size);
        Assert.Equal(3456789012, read.ResHashValues["UI/atlas.assetbundle"].size);
    }

    [Fact]
    public void EmptyTableGivesEmptyArrayAndDuplicatePathThrows()
    {
        Assert.Equal("[]", new AssetsBundleManifest().ToJson());
        // The sizes are quoted strings here, and path a occurs twice.
        string duplicate = "[{\"path\":\"a\",\"size\":\"1\",\"hash\":\"x\"},{\"path\":\"a\",\"size\":\"2\",\"hash\":\"y\"}]";
        Assert.Throws<ArgumentException>(() => new AssetsBundleManifest().Serialize(duplicate));
    }
}
