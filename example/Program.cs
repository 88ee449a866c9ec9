/*
 * Data flows one way through the model: object initializers and constructors build it,
 * protobuf-net's Serializer writes it to disk, and the objects read back are walked for printing.
 * The printed frame list is not the parts list as written. The PD_Anim constructor groups loose
 * parts into one frame per index, from 0 up to the highest index used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Animation.Serialization;
using ProtoBuf;

// Assembles a small animation collection and atlas, writes each to a file in the folder given as
// the first argument (the current folder when none is given), reads both back and prints them.
class Program
{
    static void Main(string[] args)
    {
        var folder = args.Length > 0 ? args[0] : ".";
        // These parts sit at frames 0, 0 and 2, so the animation gets frames 0, 1 and 2. The
        // output reports 3 frames, and frame 1 has no parts.
        var parts = new List<PD_AnimFramePart>
        {
            new PD_AnimFramePart { frame = 0, meshId = 1, a = 1, d = 1 },
            new PD_AnimFramePart { frame = 0, meshId = 2, layer = 1, a = 1, d = 1, tx = 5, ty = 3 },
            new PD_AnimFramePart { frame = 2, meshId = 1, a = 1, d = 1, tx = 8, colorBits = 0x80ffffff }
        };
        var locators = new List<PD_AnimLocator>
        {
            new PD_AnimLocator("hand", 2) { pos = new PD_AnimLocator.Pos(4, -2, 45) }
        };
        // The fps of 12 is passed explicitly, because the tests show that 0 is replaced by 24 and
        // a null name by "Unnamed".
        var collection = new PD_AnimCollection(new List<PD_Anim> { new PD_Anim("wave", parts, locators, 12) });
        var atlas = new PD_Atlas(64, 32, new List<PD_AtlasItem>
        {
            new PD_AtlasItem { id = 1, w = 32, h = 32, realW = 40, realH = 40 },
            new PD_AtlasItem { id = 2, x = 32, w = 16, h = 16, realW = 16, realH = 16 }
        });

        var animPath = Path.Combine(folder, "wave.anim");
        var atlasPath = Path.Combine(folder, "wave.atlas");
        // Each using block disposes its stream, so the file is flushed and closed before it is
        // opened again for reading.
        using (var file = File.Create(animPath)) Serializer.Serialize(file, collection);
        using (var file = File.Create(atlasPath)) Serializer.Serialize(file, atlas);

        PD_AnimCollection readCollection;
        PD_Atlas readAtlas;
        // Deserialize reads the stream to its end, which is why each object type gets a file of
        // its own.
        using (var file = File.OpenRead(animPath)) readCollection = Serializer.Deserialize<PD_AnimCollection>(file);
        using (var file = File.OpenRead(atlasPath)) readAtlas = Serializer.Deserialize<PD_Atlas>(file);

        foreach (var anim in readCollection.animations)
        {
            Console.WriteLine($"animation {anim.name} at {anim.fps} fps, {anim.frames.Count} frames");
            foreach (var frame in anim.frames)
            {
                Console.WriteLine($"  frame {frame.frame}: {frame.parts.Count} parts");
                foreach (var part in frame.parts)
                    Console.WriteLine($"    mesh {part.meshId} at ({part.tx}, {part.ty}) color 0x{part.colorBits:x}");
            }
            foreach (var locator in anim.locators)
                Console.WriteLine($"  locator {locator.name} at frame {locator.frame}: ({locator.pos.x}, {locator.pos.y}) rotation {locator.pos.rotation}");
        }
        Console.WriteLine($"atlas {readAtlas.width}x{readAtlas.height}");
        foreach (var item in readAtlas.atlasItems)
            Console.WriteLine($"  item {item.id} at ({item.x}, {item.y}) size {item.w}x{item.h}, original {item.realW}x{item.realH}");
    }
}
