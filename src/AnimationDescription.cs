using System;
using System.Collections.Generic;
using ProtoBuf;

// Generic animation description. Can be used to export from flash, and run in engine.
// Doesn't allow running as code (good or bad)

namespace Animation.Serialization
{
    [ProtoContract]
    public class PD_Anim
    {
        [ProtoMember(1)] public string name = "Unnamed";
        [ProtoMember(2)] public float fps = 24;


        [ProtoMember(3)] public List<PD_AnimFrame> frames = new List<PD_AnimFrame>();
        [ProtoMember(4)] public List<PD_AnimLocator> locators = new List<PD_AnimLocator>();

        public PD_Anim()
        {

        }

        public PD_Anim(string name,
          List<PD_AnimFramePart> parts,
          List<PD_AnimLocator> locators,
          float fps)
          : this(name, getFramesFor(parts), locators, fps)
        {

        }

        public PD_Anim(string name,
          List<PD_AnimFrame> frames,
          List<PD_AnimLocator> locators,
          float fps)
        {
            // A null name keeps the "Unnamed" default, and fps of zero or less keeps 24, so
            // readers never see a missing name or a non-positive rate.
            if (name != null) this.name = name;
            if (fps > 0) this.fps = fps;

            // The lists are stored as given, not copied, and may be null here, unlike the default
            // constructor.
            this.frames = frames; // the frames + parts of the animation
            this.locators = locators; // the 'locators' of the animation
        }

        /// <summary>
        /// Groups parts by their frame field into a dense list indexed by frame number. Gaps become
        /// empty frames, so parts only at frames 0 and 3 yield four frames, with 1 and 2 empty. A
        /// negative frame throws; a null list throws.
        /// </summary>
        static List<PD_AnimFrame> getFramesFor(List<PD_AnimFramePart> parts)
        {
            var partsByFrame = new List<List<PD_AnimFramePart>>();
            foreach (var p in parts)
            {
                var index = p.frame;
                if (index >= partsByFrame.Count)
                {
                    // Pads up to and including index, so the parts list can be indexed directly;
                    // parts keep their input order within a frame.
                    for (int i = partsByFrame.Count; i <= index; i++)
                    {
                        partsByFrame.Add(new List<PD_AnimFramePart>());
                    }
                }
                partsByFrame[index].Add(p);
            }
            var frames = new List<PD_AnimFrame>(partsByFrame.Count);
            for (int i = 0; i < partsByFrame.Count; i++)
            {
                frames.Add(new PD_AnimFrame(i, partsByFrame[i]));
            }
            return frames;
        }
    }


    // output the gathered frame data
    [ProtoContract]
    public class PD_AnimFrame
    {
        [ProtoMember(1)] public int frame;
        [ProtoMember(2)] public List<PD_AnimFramePart> parts = new List<PD_AnimFramePart>();

        public PD_AnimFrame() { }

        public PD_AnimFrame(int frame, List<PD_AnimFramePart> parts)
        {
            this.frame = frame;
            this.parts = parts;
        }
    }

    // output part used for an animation frame
    // each frame has: the scale, rotation, position, and render order
    [ProtoContract]
    public class PD_AnimFramePart
    {
        /// <summary>
        /// Not a ProtoMember, so it is lost on serialization; after reading, a part's frame comes
        /// only from its enclosing PD_AnimFrame.
        /// </summary>
        public int frame;
        /// <summary>
        /// Also not serialized; meshId is the only link to the image after a round trip.
        /// </summary>
        public object mesh; // Mesh originally used -- not needed in engine
        [ProtoMember(2)] public short meshId; // index into the atlas (.atlasItems[])

        [ProtoMember(3)] public short layer; // the heirarchy level (depth) at which this part exists

        // Part info
        /// <summary>
        /// a, b, c, d, tx, ty are read here as the six values of a 2D affine matrix, with tx and ty
        /// the translation.
        /// </summary>
        [ProtoMember(10)] public float a;
        [ProtoMember(11)] public float b;
        [ProtoMember(12)] public float c;
        [ProtoMember(13)] public float d;
        [ProtoMember(14)] public float tx;
        [ProtoMember(15)] public float ty;
        /// <summary>
        /// Defaults to all channels set in the low 32 bits; held as a long, so values above the int
        /// range survive the round trip.
        /// </summary>
        [ProtoMember(5, IsRequired = true)] public long colorBits = 0xffffffff;

        public PD_AnimFramePart() { }
    }

    [ProtoContract]
    public class PD_AnimLocator
    {
        [ProtoMember(1)] public string name;
        [ProtoMember(2)] public int frame; // the frame of the locator
        [ProtoMember(3)] public Pos pos = new Pos();

        public PD_AnimLocator() { }
        public PD_AnimLocator(string name, int frame)
        {
            this.name = name;
            this.frame = frame;
        }

        [ProtoContract]
        public class Pos
        {
            // position - rotation - scale
            [ProtoMember(1)] public float x;
            [ProtoMember(2)] public float y;
            [ProtoMember(3)] public float rotation;
            [ProtoMember(4, IsRequired = true)] public float sx;
            [ProtoMember(5, IsRequired = true)] public float sy;

            /// <summary>
            /// Defaults to the origin with no rotation and unit scale, since a zero scale would
            /// collapse the locator.
            /// </summary>
            public Pos() : this(0, 0, 0) { }
            public Pos(float x, float y, float rotation) : this(x, y, rotation, 1, 1) { }
            public Pos(float x, float y, float rotation, float sx, float sy)
            {
                this.x = x;
                this.y = y;
                this.rotation = rotation;
                this.sx = sx;
                this.sy = sy;
            }

        }
    }


    [ProtoContract]
    public class PD_Atlas
    {
        [ProtoMember(1)] public int width;
        [ProtoMember(2)] public int height;
        [ProtoMember(3)] public List<PD_AtlasItem> atlasItems;

        public PD_Atlas() { }
        public PD_Atlas(int width, int height, List<PD_AtlasItem> atlasItems)
        {
            this.width = width;
            this.height = height;
            this.atlasItems = atlasItems;
        }
    }

    [ProtoContract]
    public class PD_AtlasItem
    {
        /// <summary>
        /// Tag 1 is the id that PD_AnimFramePart.meshId refers to.
        /// </summary>
        [ProtoMember(1)] public short id; // id indexed
        [ProtoMember(2)] public int x;
        [ProtoMember(3)] public int y;
        [ProtoMember(4)] public int w;
        [ProtoMember(5)] public int h;
        // size in the original flash
        [ProtoMember(6)] public int realW;
        [ProtoMember(7)] public int realH;

        public PD_AtlasItem() { }
    }

    // Container file used for animation
    // can hold multiple animations
    [ProtoContract]
    public class PD_AnimCollection
    {
        [ProtoMember(1)] public List<PD_Anim> animations;

        public PD_AnimCollection() { }
        public PD_AnimCollection(List<PD_Anim> animations)
        {
            this.animations = animations;
        }
    }
}
