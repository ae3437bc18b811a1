/*
 * Converts a two-int location struct and a level-state class to and from MessagePack arrays, and
 * reads them back by position. Each Serialize writes a fixed-length array header and then the
 * members in a set order. The matching Deserialize reads whatever array length is present and maps
 * each position to one member through a switch. Positions beyond the known ones are skipped, and
 * positions that are missing leave their member at its default. Element types that are not
 * primitives are resolved through options.Resolver, so the resolver passed in must be able to
 * supply formatters for the arrays, lists and dictionaries used here.
 */
using System;
using MessagePack;

namespace MessagePack.Formatters
{
    /// <summary>
    /// Formatter for the Location value type, with x at array index 0 and y at index 1.
    /// </summary>
    public sealed class GlobalVariables_LocationFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GlobalVariables.Location>
    {

        /// <summary>
        /// Writes the value as a two-element array, x then y. For example, a location of (3, -5) is
        /// written as an array header for 2, then 3, then -5.
        /// </summary>
        public void Serialize(ref MessagePackWriter writer, global::GlobalVariables.Location value, global::MessagePack.MessagePackSerializerOptions options)
        {
            IFormatterResolver formatterResolver = options.Resolver;
            // The header count must equal the number of Write calls after it, or a reader would
            // take following data as part of this value.
            writer.WriteArrayHeader(2);
            writer.Write(value.x);
            writer.Write(value.y);
        }

        public global::GlobalVariables.Location Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A value type cannot hold null, so a nil in the data is rejected with an exception
            // instead of being turned into a default location.
            if (reader.TryReadNil())
            {
                throw new InvalidOperationException("typecode is null, struct not supported");
            }

            // DepthStep raises reader.Depth and throws if the security settings' maximum nesting
            // depth is exceeded; the decrement before returning undoes it.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // The length comes from the data, not the constant 2, so arrays of other sizes still
            // parse.
            var length = reader.ReadArrayHeader();
            var __x__ = default(int);
            var __y__ = default(int);

            // The loop position is the key. For an array of length 1, only case 0 runs and y stays
            // 0. For an array of length 3, the third element goes to the default branch.
            for (int i = 0; i < length; i++)
            {
                var key = i;

                switch (key)
                {
                    case 0:
                        __x__ = reader.ReadInt32();
                        break;
                    case 1:
                        __y__ = reader.ReadInt32();
                        break;
                    default:
                        // Skipping unknown trailing elements keeps the reader aligned with
                        // whatever follows this array.
                        reader.Skip();
                        break;
                }
            }

            // Both members are passed to the constructor and then assigned directly, so the result
            // holds the values that were read.
            var ____result = new global::GlobalVariables.Location(__x__, __y__);
            ____result.x = __x__;
            ____result.y = __y__;
            // Restores the depth that DepthStep raised. If a read above throws, this line is not
            // reached.
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Formatter for LevelStateHolder. Its 28 members are stored as an array whose indices 0 to 27
    /// follow the write order in Serialize and the case numbers in Deserialize.
    /// </summary>
    public sealed class LevelStateHolderFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::LevelStateHolder>
    {

        public void Serialize(ref MessagePackWriter writer, global::LevelStateHolder value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null holder is written as nil, which Deserialize turns back into null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            IFormatterResolver formatterResolver = options.Resolver;
            // The write order below fixes each member's index. Adding a member means appending a
            // write here, raising this count, and adding a case with the same index in
            // Deserialize.
            writer.WriteArrayHeader(28);
            // Members that are not primitives go through the resolver. GetFormatterWithVerify
            // throws when the resolver has no formatter for the requested type.
            formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.SaveType, options);
            formatterResolver.GetFormatterWithVerify<int[]>().Serialize(ref writer, value.LevelState, options);
            formatterResolver.GetFormatterWithVerify<bool[]>().Serialize(ref writer, value.VisitedScreens, options);
            formatterResolver.GetFormatterWithVerify<bool[]>().Serialize(ref writer, value.LitTiles, options);
            formatterResolver.GetFormatterWithVerify<byte[]>().Serialize(ref writer, value.PulseState, options);
            // Ints, bools and floats are written directly by the writer, with no resolver lookup.
            writer.Write(value.CurrScreenX);
            writer.Write(value.CurrScreenY);
            writer.Write(value.CurrentlyUsed);
            // The list of locations needs a list formatter whose elements are handled by the
            // Location formatter above. Both are available when the resolver in options reaches
            // GeneratedResolver.
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::GlobalVariables.Location>>().Serialize(ref writer, value.PulseLocations, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, global::EmitterReceiver>>().Serialize(ref writer, value.Emitters, options);
            writer.Write(value.TimeSinceLastBeat);
            writer.Write(value.TimeSinceLastBar);
            writer.Write(value.MusicLevel);
            writer.Write(value.SoundLevel);
            formatterResolver.GetFormatterWithVerify<float[]>().Serialize(ref writer, value.whitePercent, options);
            writer.Write(value.GlitchEnabled);
            writer.Write(value.CameraShakeEnabled);
            formatterResolver.GetFormatterWithVerify<bool[]>().Serialize(ref writer, value.NodesActivated, options);
            formatterResolver.GetFormatterWithVerify<bool[]>().Serialize(ref writer, value.HJEMActivated, options);
            formatterResolver.GetFormatterWithVerify<global::GlobalVariables.Filter[]>().Serialize(ref writer, value.CurrentFilterState, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::GlobalVariables.Filter>>().Serialize(ref writer, value.FilterProcessList, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, int>>().Serialize(ref writer, value.prevPrismValue, options);
            formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, int>>().Serialize(ref writer, value.currPrismValue, options);
            writer.Write(value.BarsTaken);
            writer.Write(value.CurrentSample);
            writer.Write(value.CurrentBossPhase);
            formatterResolver.GetFormatterWithVerify<bool[]>().Serialize(ref writer, value.TreesEnabled, options);
            writer.Write(value.TesseractDead);
        }

        public global::LevelStateHolder Deserialize(ref MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Nil becomes a null holder, which mirrors the null check in Serialize.
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep counts one level of nesting for this object. Nested formatters called
            // below step further in and then back out.
            options.Security.DepthStep(ref reader);
            IFormatterResolver formatterResolver = options.Resolver;
            // Data with fewer than 28 elements still loads. For example, with 27 elements, case 27
            // never runs and TesseractDead stays false.
            var length = reader.ReadArrayHeader();
            // These locals start at their defaults and are only overwritten when their index
            // appears in the data. Missing reference-typed members therefore end up null, and
            // missing value-typed members end up zero or false.
            var __SaveType__ = default(string);
            var __LevelState__ = default(int[]);
            var __VisitedScreens__ = default(bool[]);
            var __LitTiles__ = default(bool[]);
            var __PulseState__ = default(byte[]);
            var __CurrScreenX__ = default(int);
            var __CurrScreenY__ = default(int);
            var __CurrentlyUsed__ = default(bool);
            var __PulseLocations__ = default(global::System.Collections.Generic.List<global::GlobalVariables.Location>);
            var __Emitters__ = default(global::System.Collections.Generic.Dictionary<string, global::EmitterReceiver>);
            var __TimeSinceLastBeat__ = default(float);
            var __TimeSinceLastBar__ = default(float);
            var __MusicLevel__ = default(int);
            var __SoundLevel__ = default(int);
            var __whitePercent__ = default(float[]);
            var __GlitchEnabled__ = default(bool);
            var __CameraShakeEnabled__ = default(bool);
            var __NodesActivated__ = default(bool[]);
            var __HJEMActivated__ = default(bool[]);
            var __CurrentFilterState__ = default(global::GlobalVariables.Filter[]);
            var __FilterProcessList__ = default(global::System.Collections.Generic.List<global::GlobalVariables.Filter>);
            var __prevPrismValue__ = default(global::System.Collections.Generic.Dictionary<string, int>);
            var __currPrismValue__ = default(global::System.Collections.Generic.Dictionary<string, int>);
            var __BarsTaken__ = default(int);
            var __CurrentSample__ = default(int);
            var __CurrentBossPhase__ = default(int);
            var __TreesEnabled__ = default(bool[]);
            var __TesseractDead__ = default(bool);

            for (int i = 0; i < length; i++)
            {
                var key = i;

                // Each case reads exactly one value with the reader or formatter that matches how
                // Serialize wrote that index. A type mismatch at any index would misalign every
                // later read.
                switch (key)
                {
                    case 0:
                        __SaveType__ = formatterResolver.GetFormatterWithVerify<string>().Deserialize(ref reader, options);
                        break;
                    case 1:
                        __LevelState__ = formatterResolver.GetFormatterWithVerify<int[]>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __VisitedScreens__ = formatterResolver.GetFormatterWithVerify<bool[]>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        __LitTiles__ = formatterResolver.GetFormatterWithVerify<bool[]>().Deserialize(ref reader, options);
                        break;
                    case 4:
                        __PulseState__ = formatterResolver.GetFormatterWithVerify<byte[]>().Deserialize(ref reader, options);
                        break;
                    case 5:
                        __CurrScreenX__ = reader.ReadInt32();
                        break;
                    case 6:
                        __CurrScreenY__ = reader.ReadInt32();
                        break;
                    case 7:
                        __CurrentlyUsed__ = reader.ReadBoolean();
                        break;
                    case 8:
                        __PulseLocations__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::GlobalVariables.Location>>().Deserialize(ref reader, options);
                        break;
                    case 9:
                        __Emitters__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, global::EmitterReceiver>>().Deserialize(ref reader, options);
                        break;
                    case 10:
                        __TimeSinceLastBeat__ = reader.ReadSingle();
                        break;
                    case 11:
                        __TimeSinceLastBar__ = reader.ReadSingle();
                        break;
                    case 12:
                        __MusicLevel__ = reader.ReadInt32();
                        break;
                    case 13:
                        __SoundLevel__ = reader.ReadInt32();
                        break;
                    case 14:
                        __whitePercent__ = formatterResolver.GetFormatterWithVerify<float[]>().Deserialize(ref reader, options);
                        break;
                    case 15:
                        __GlitchEnabled__ = reader.ReadBoolean();
                        break;
                    case 16:
                        __CameraShakeEnabled__ = reader.ReadBoolean();
                        break;
                    case 17:
                        __NodesActivated__ = formatterResolver.GetFormatterWithVerify<bool[]>().Deserialize(ref reader, options);
                        break;
                    case 18:
                        __HJEMActivated__ = formatterResolver.GetFormatterWithVerify<bool[]>().Deserialize(ref reader, options);
                        break;
                    case 19:
                        __CurrentFilterState__ = formatterResolver.GetFormatterWithVerify<global::GlobalVariables.Filter[]>().Deserialize(ref reader, options);
                        break;
                    case 20:
                        __FilterProcessList__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.List<global::GlobalVariables.Filter>>().Deserialize(ref reader, options);
                        break;
                    case 21:
                        __prevPrismValue__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, int>>().Deserialize(ref reader, options);
                        break;
                    case 22:
                        __currPrismValue__ = formatterResolver.GetFormatterWithVerify<global::System.Collections.Generic.Dictionary<string, int>>().Deserialize(ref reader, options);
                        break;
                    case 23:
                        __BarsTaken__ = reader.ReadInt32();
                        break;
                    case 24:
                        __CurrentSample__ = reader.ReadInt32();
                        break;
                    case 25:
                        __CurrentBossPhase__ = reader.ReadInt32();
                        break;
                    case 26:
                        __TreesEnabled__ = formatterResolver.GetFormatterWithVerify<bool[]>().Deserialize(ref reader, options);
                        break;
                    case 27:
                        __TesseractDead__ = reader.ReadBoolean();
                        break;
                    default:
                        // Indices above 27 are skipped, so arrays longer than the known layout are
                        // accepted.
                        reader.Skip();
                        break;
                }
            }

            // The object is built with its parameterless constructor once the loop ends, and every
            // member is then assigned. Members absent from the data overwrite any constructor-set
            // value with the default.
            var __result = new global::LevelStateHolder();
            __result.SaveType = __SaveType__;
            __result.LevelState = __LevelState__;
            __result.VisitedScreens = __VisitedScreens__;
            __result.LitTiles = __LitTiles__;
            __result.PulseState = __PulseState__;
            __result.CurrScreenX = __CurrScreenX__;
            __result.CurrScreenY = __CurrScreenY__;
            __result.CurrentlyUsed = __CurrentlyUsed__;
            __result.PulseLocations = __PulseLocations__;
            __result.Emitters = __Emitters__;
            __result.TimeSinceLastBeat = __TimeSinceLastBeat__;
            __result.TimeSinceLastBar = __TimeSinceLastBar__;
            __result.MusicLevel = __MusicLevel__;
            __result.SoundLevel = __SoundLevel__;
            __result.whitePercent = __whitePercent__;
            __result.GlitchEnabled = __GlitchEnabled__;
            __result.CameraShakeEnabled = __CameraShakeEnabled__;
            __result.NodesActivated = __NodesActivated__;
            __result.HJEMActivated = __HJEMActivated__;
            __result.CurrentFilterState = __CurrentFilterState__;
            __result.FilterProcessList = __FilterProcessList__;
            __result.prevPrismValue = __prevPrismValue__;
            __result.currPrismValue = __currPrismValue__;
            __result.BarsTaken = __BarsTaken__;
            __result.CurrentSample = __CurrentSample__;
            __result.CurrentBossPhase = __CurrentBossPhase__;
            __result.TreesEnabled = __TreesEnabled__;
            __result.TesseractDead = __TesseractDead__;
            // Undoes the DepthStep above. If an exception is thrown mid-read, this line is
            // skipped.
            reader.Depth--;
            return __result;
        }
    }

}
