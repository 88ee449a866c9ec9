/*
 * These xUnit tests check how PD_Anim turns loose parts into a dense frame list and which fields
 * survive a protobuf-net round trip through memory. RoundTrip is the shared helper, and Part
 * builds parts that carry only a frame index and a mesh id. The round-trip test also pins down
 * what is lost: a part's frame index and mesh come back as defaults, and null lists come back
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Animation.Serialization;
using ProtoBuf;
using Xunit;

public class AnimationTests
{
    /// <summary>
    /// Rewinding to 0 is required because Serialize leaves the position at the end; reading from
    /// there would yield an empty object.
    /// </summary>
    static T RoundTrip<T>(T value)
    {
        using (var stream = new MemoryStream())
        {
            Serializer.Serialize(stream, value);
            stream.Position = 0;
            return Serializer.Deserialize<T>(stream);
        }
    }

    static PD_AnimFramePart Part(int frame, short meshId)
    {
        return new PD_AnimFramePart { frame = frame, meshId = meshId };
    }

    [Fact]
    public void AssemblesDenseFramesFromLooseParts()
    {
        // The parts are given out of order (frames 0, 3, 0). This shows that frame 0 keeps the two
        // parts in input order, as [first, second], and that the missing frames 1 and 2 are filled
        // with empty frames.
        var first = Part(0, 1);
        var last = Part(3, 2);
        var second = Part(0, 3);
        var anim = new PD_Anim(null, new List<PD_AnimFramePart> { first, last, second }, null, 0);

        // A null name and an fps of 0 are replaced by these defaults.
        Assert.Equal("Unnamed", anim.name);
        Assert.Equal(24, anim.fps);
        Assert.Equal(new[] { 0, 1, 2, 3 }, anim.frames.ConvertAll(f => f.frame));
        Assert.Equal(new[] { first, second }, anim.frames[0].parts);
        Assert.Empty(anim.frames[1].parts);
        Assert.Empty(anim.frames[2].parts);
        Assert.Equal(new[] { last }, anim.frames[3].parts);

        // The constructor does not guard its input: a negative frame index throws
        // ArgumentOutOfRangeException, and a null parts list throws NullReferenceException.
        Assert.Throws<ArgumentOutOfRangeException>(() =>
            new PD_Anim("bad", new List<PD_AnimFramePart> { Part(-1, 0) }, null, 24));
        Assert.Throws<NullReferenceException>(() =>
            new PD_Anim("none", (List<PD_AnimFramePart>)null, null, 24));
    }

    [Fact]
    public void CollectionRoundTrips()
    {
        // colorBits is set wider than 32 bits to check that the full long value survives.
        var part = new PD_AnimFramePart
        {
            frame = 1, mesh = new object(), meshId = 7, layer = 2,
            a = 1.5f, b = 0.25f, c = -0.25f, d = 0.5f, tx = 10, ty = -20, colorBits = 0x1ffffffffL
        };
        var locator = new PD_AnimLocator("hand", 1) { pos = new PD_AnimLocator.Pos(3, 4, 90, 2, 0.5f) };
        var walk = new PD_Anim("walk", new List<PD_AnimFramePart> { part }, new List<PD_AnimLocator> { locator }, 12);
        // The cast selects the overload that takes ready-made frames rather than parts.
        var idle = new PD_Anim("idle", (List<PD_AnimFrame>)null, null, 30);
        var hidden = new PD_AnimLocator("hidden", 0) { pos = new PD_AnimLocator.Pos(0, 0, 0, 0, 0) };
        // The zero colour and zero locator scale check that zero values are read back as zero.
        var fade = new PD_Anim("fade", new List<PD_AnimFramePart> { new PD_AnimFramePart { colorBits = 0 } },
            new List<PD_AnimLocator> { hidden }, 24);

        var read = RoundTrip(new PD_AnimCollection(new List<PD_Anim> { walk, idle, fade }));

        Assert.Equal(3, read.animations.Count);
        var w = read.animations[0];
        Assert.Equal("walk", w.name);
        Assert.Equal(12, w.fps);
        // A single part at frame 1 still produces an empty frame 0 ahead of it.
        Assert.Equal(new[] { 0, 1 }, w.frames.ConvertAll(f => f.frame));
        Assert.Empty(w.frames[0].parts);
        var p = Assert.Single(w.frames[1].parts);
        Assert.Equal(new float[] { 7, 2, 1.5f, 0.25f, -0.25f, 0.5f, 10, -20 },
            new float[] { p.meshId, p.layer, p.a, p.b, p.c, p.d, p.tx, p.ty });
        Assert.Equal(0x1ffffffffL, p.colorBits);
        // The frame index and mesh are not carried: after reading, frame is 0 and mesh is null, so
        // position comes only from the enclosing frame.
        Assert.Equal(0, p.frame);
        Assert.Null(p.mesh);
        var l = Assert.Single(w.locators);
        Assert.Equal("hand", l.name);
        Assert.Equal(1, l.frame);
        Assert.Equal(new float[] { 3, 4, 90, 2, 0.5f }, new[] { l.pos.x, l.pos.y, l.pos.rotation, l.pos.sx, l.pos.sy });

        var i = read.animations[1];
        Assert.Equal("idle", i.name);
        Assert.Equal(30, i.fps);
        // Null frame and locator lists come back as empty lists, not null.
        Assert.Empty(i.frames);
        Assert.Empty(i.locators);

        var f = read.animations[2];
        Assert.Equal(0, Assert.Single(Assert.Single(f.frames).parts).colorBits);
        var h = Assert.Single(f.locators).pos;
        Assert.Equal(new float[] { 0, 0 }, new[] { h.sx, h.sy });
    }

    [Fact]
    public void AtlasRoundTrips()
    {
        var items = new List<PD_AtlasItem>
        {
            new PD_AtlasItem { id = 1, x = 0, y = 0, w = 32, h = 16, realW = 64, realH = 32 },
            new PD_AtlasItem { id = 2, x = 32, y = 8, w = 8, h = 8, realW = 10, realH = 12 }
        };

        var read = RoundTrip(new PD_Atlas(256, 128, items));

        Assert.Equal(256, read.width);
        Assert.Equal(128, read.height);
        // Each item is projected to an array so that the items are compared field by field.
        Assert.Equal(
            items.ConvertAll(t => new[] { t.id, t.x, t.y, t.w, t.h, t.realW, t.realH }),
            read.atlasItems.ConvertAll(t => new[] { t.id, t.x, t.y, t.w, t.h, t.realW, t.realH }));
    }
}
