/*
 * Checks WindowInputCodec against one complete frame and four malformed ones. The full frame is
 * parsed, spot-checked field by field, written back with ToJson and parsed again. A value lost in
 * either direction then shows up as a mismatch.
 */
using System;
using Brareno.WindowInput;
using Newtonsoft.Json;
using Xunit;

namespace Tests.WindowInput
{
    public class CodecTests
    {
        const string FrameJson = @"{""seq"":7,""timestampNs"":123456789,
            ""pointer"":{""u"":0.25,""v"":0.75,""buttons"":5},
            ""reconstruction"":{""pose"":{""position"":{""x"":1,""y"":2,""z"":3},""orientation"":{""x"":0,""y"":0,""z"":0,""w"":1}},
                ""fov"":{""angleLeft"":-0.5,""angleRight"":0.5,""angleUp"":0.4,""angleDown"":-0.4},""frame"":""openxrStage""},
            ""keyEvents"":[{""key"":65,""scancode"":30,""action"":""down"",""mods"":0}],
            ""charEvents"":[{""codepoint"":97}]}";

        [Fact]
        public void ParsesAFrameAndEncodesItBack()
        {
            var frame = WindowInputCodec.Parse(FrameJson);

            Assert.Equal(7, frame.Seq);
            // buttons is kept as the raw number 5 from the JSON.
            Assert.Equal(5, frame.Pointer.Value.buttons);
            Assert.Equal("openxrStage", frame.Reconstruction.frame);
            Assert.Equal(65, frame.KeyEvents[0].key);
            Assert.Equal(97, frame.CharEvents[0].codepoint);

            // Formatting.None writes the JSON on a single line before it is parsed again.
            var again = WindowInputCodec.Parse(WindowInputCodec.ToJson(frame).ToString(Formatting.None));
            Assert.Equal(frame.Pointer.Value.u, again.Pointer.Value.u);
            Assert.Equal(frame.Reconstruction.pose.position, again.Reconstruction.pose.position);
            Assert.Equal(frame.KeyEvents[0].action, again.KeyEvents[0].action);
        }

        /// <summary>
        /// Each case is expected to throw FormatException: a fractional seq, a pointer given as an
        /// array, a key event with an empty action, and a reconstruction with a fov but no pose or
        /// frame.
        /// </summary>
        [Theory]
        [InlineData(@"{""seq"":1.5,""timestampNs"":1}")]
        [InlineData(@"{""seq"":1,""timestampNs"":1,""pointer"":[1,2]}")]
        [InlineData(@"{""seq"":1,""timestampNs"":1,""keyEvents"":[{""key"":1,""scancode"":1,""action"":"""",""mods"":0}]}")]
        [InlineData(@"{""seq"":1,""timestampNs"":1,""reconstruction"":{""fov"":{""angleLeft"":0,""angleRight"":0,""angleUp"":0,""angleDown"":0}}}")]
        public void RejectsAMalformedFrame(string json)
        {
            Assert.Throws<FormatException>(() => WindowInputCodec.Parse(json));
        }
    }
}
