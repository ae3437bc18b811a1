/*
 * MessagePack formatters for the two game enums and for EmitterReceiver and
 * GlobalVariables.Filter. Enums go over the wire as plain int32 values, and each class is written
 * as a fixed-length array whose element order is its field order, with no keys. The class
 * formatters fetch the enum formatters through the options resolver, and GetFormatterWithVerify
 * throws if none is registered for that type. Reading tolerates arrays shorter or longer than
 * expected: missing trailing elements keep their defaults and extra ones are skipped, so fields
 * can be appended safely but not reordered or inserted.
 */
#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 162

#pragma warning disable SA1129 // Do not use default value type constructor
#pragma warning disable SA1309 // Field names should not begin with underscore
#pragma warning disable SA1312 // Variable names should begin with lower-case letter
#pragma warning disable SA1403 // File may only contain a single namespace

namespace MessagePack.Formatters
{
    public sealed class EmitterReceiver_EmitterTypeFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EmitterReceiver.EmitterType>
    {
        /// <summary>
        /// Writes the enum's underlying number, so renumbering EmitterType members changes what
        /// stored data decodes to.
        /// </summary>
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::EmitterReceiver.EmitterType value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }

        public global::EmitterReceiver.EmitterType Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Casts whatever int32 is read, without checking it is a defined member.
            return (global::EmitterReceiver.EmitterType)reader.ReadInt32();
        }
    }

    public sealed class GlobalVariables_DIRECTIONFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GlobalVariables.DIRECTION>
    {
        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::GlobalVariables.DIRECTION value, global::MessagePack.MessagePackSerializerOptions options)
        {
            writer.Write((int)value);
        }

        public global::GlobalVariables.DIRECTION Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            // Same int32 encoding as EmitterType; a stored number outside the enum still casts
            // through.
            return (global::GlobalVariables.DIRECTION)reader.ReadInt32();
        }
    }

    /// <summary>
    /// Maps EmitterReceiver to a 10-element array, from index 0 X through index 9 AnyPulse.
    /// </summary>
    public sealed class EmitterReceiverFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::EmitterReceiver>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::EmitterReceiver value, global::MessagePack.MessagePackSerializerOptions options)
        {
            // A null object is encoded as nil, which Deserialize turns back into null.
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            // The header count must match the number of writes below, and the position of each
            // write is the case number the reader uses for it.
            writer.WriteArrayHeader(10);
            writer.Write(value.X);
            writer.Write(value.Y);
            writer.Write(value.CurrentPower);
            writer.Write(value.MaxPower);
            writer.Write(value.BeatsSinceLastPulse);
            writer.Write(value.MaxBeatsUntilReset);
            // PulseType is a byte here and is read back with ReadByte.
            writer.Write(value.PulseType);
            // Type goes through the resolver's formatter, which for the formatter above writes one
            // int32.
            formatterResolver.GetFormatterWithVerify<global::EmitterReceiver.EmitterType>().Serialize(ref writer, value.Type, options);
            writer.Write(value.Unlocked);
            writer.Write(value.AnyPulse);
        }

        public global::EmitterReceiver Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            // DepthStep raises the reader's nesting depth and throws once the security limit is
            // passed; the Depth-- before returning undoes it.
            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // length comes from the data, not from the field count.
            var length = reader.ReadArrayHeader();
            // Locals start at defaults so elements missing from a short array stay zero, false or
            // the zero enum value.
            var __X__ = default(int);
            var __Y__ = default(int);
            var __CurrentPower__ = default(int);
            var __MaxPower__ = default(int);
            var __BeatsSinceLastPulse__ = default(int);
            var __MaxBeatsUntilReset__ = default(int);
            var __PulseType__ = default(byte);
            var __Type__ = default(global::EmitterReceiver.EmitterType);
            var __Unlocked__ = default(bool);
            var __AnyPulse__ = default(bool);

            // Example: an array of 8 leaves Unlocked and AnyPulse false; an array of 12 reads the
            // ten fields and skips elements 10 and 11.
            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __X__ = reader.ReadInt32();
                        break;
                    case 1:
                        __Y__ = reader.ReadInt32();
                        break;
                    case 2:
                        __CurrentPower__ = reader.ReadInt32();
                        break;
                    case 3:
                        __MaxPower__ = reader.ReadInt32();
                        break;
                    case 4:
                        __BeatsSinceLastPulse__ = reader.ReadInt32();
                        break;
                    case 5:
                        __MaxBeatsUntilReset__ = reader.ReadInt32();
                        break;
                    case 6:
                        __PulseType__ = reader.ReadByte();
                        break;
                    case 7:
                        __Type__ = formatterResolver.GetFormatterWithVerify<global::EmitterReceiver.EmitterType>().Deserialize(ref reader, options);
                        break;
                    case 8:
                        __Unlocked__ = reader.ReadBoolean();
                        break;
                    case 9:
                        __AnyPulse__ = reader.ReadBoolean();
                        break;
                    default:
                        // Skip consumes one whole element of any type, so the following indexes
                        // stay aligned.
                        reader.Skip();
                        break;
                }
            }
            
            // Built only after the loop, so the type needs a parameterless constructor and
            // settable members.
            var ____result = new global::EmitterReceiver();
            ____result.X = __X__;
            ____result.Y = __Y__;
            ____result.CurrentPower = __CurrentPower__;
            ____result.MaxPower = __MaxPower__;
            ____result.BeatsSinceLastPulse = __BeatsSinceLastPulse__;
            ____result.MaxBeatsUntilReset = __MaxBeatsUntilReset__;
            ____result.PulseType = __PulseType__;
            ____result.Type = __Type__;
            ____result.Unlocked = __Unlocked__;
            ____result.AnyPulse = __AnyPulse__;
            reader.Depth--;
            return ____result;
        }
    }

    /// <summary>
    /// Maps Filter to an 8-element array: colour, inDirection, outDirection, isPrismOut, xLoc,
    /// yLoc, teleport, distanceFromEmitter.
    /// </summary>
    public sealed class GlobalVariables_FilterFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::GlobalVariables.Filter>
    {

        public void Serialize(ref global::MessagePack.MessagePackWriter writer, global::GlobalVariables.Filter value, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNil();
                return;
            }

            var formatterResolver = options.Resolver;
            writer.WriteArrayHeader(8);
            writer.Write(value.colour);
            // Both directions use the DIRECTION formatter, each as one int32.
            formatterResolver.GetFormatterWithVerify<global::GlobalVariables.DIRECTION>().Serialize(ref writer, value.inDirection, options);
            formatterResolver.GetFormatterWithVerify<global::GlobalVariables.DIRECTION>().Serialize(ref writer, value.outDirection, options);
            writer.Write(value.isPrismOut);
            writer.Write(value.xLoc);
            writer.Write(value.yLoc);
            writer.Write(value.teleport);
            writer.Write(value.distanceFromEmitter);
        }

        public global::GlobalVariables.Filter Deserialize(ref global::MessagePack.MessagePackReader reader, global::MessagePack.MessagePackSerializerOptions options)
        {
            if (reader.TryReadNil())
            {
                return null;
            }

            options.Security.DepthStep(ref reader);
            var formatterResolver = options.Resolver;
            // Same tolerance as EmitterReceiver: a 5-element array sets colour through xLoc and
            // leaves yLoc 0, teleport false and distanceFromEmitter 0.
            var length = reader.ReadArrayHeader();
            var __colour__ = default(byte);
            var __inDirection__ = default(global::GlobalVariables.DIRECTION);
            var __outDirection__ = default(global::GlobalVariables.DIRECTION);
            var __isPrismOut__ = default(bool);
            var __xLoc__ = default(int);
            var __yLoc__ = default(int);
            var __teleport__ = default(bool);
            var __distanceFromEmitter__ = default(int);

            for (int i = 0; i < length; i++)
            {
                switch (i)
                {
                    case 0:
                        __colour__ = reader.ReadByte();
                        break;
                    case 1:
                        __inDirection__ = formatterResolver.GetFormatterWithVerify<global::GlobalVariables.DIRECTION>().Deserialize(ref reader, options);
                        break;
                    case 2:
                        __outDirection__ = formatterResolver.GetFormatterWithVerify<global::GlobalVariables.DIRECTION>().Deserialize(ref reader, options);
                        break;
                    case 3:
                        __isPrismOut__ = reader.ReadBoolean();
                        break;
                    case 4:
                        __xLoc__ = reader.ReadInt32();
                        break;
                    case 5:
                        __yLoc__ = reader.ReadInt32();
                        break;
                    case 6:
                        __teleport__ = reader.ReadBoolean();
                        break;
                    case 7:
                        __distanceFromEmitter__ = reader.ReadInt32();
                        break;
                    default:
                        reader.Skip();
                        break;
                }
            }
            
            var ____result = new global::GlobalVariables.Filter();
            ____result.colour = __colour__;
            ____result.inDirection = __inDirection__;
            ____result.outDirection = __outDirection__;
            ____result.isPrismOut = __isPrismOut__;
            ____result.xLoc = __xLoc__;
            ____result.yLoc = __yLoc__;
            ____result.teleport = __teleport__;
            ____result.distanceFromEmitter = __distanceFromEmitter__;
            // Restores the depth raised by DepthStep at the start of this call.
            reader.Depth--;
            return ____result;
        }
    }

}

#pragma warning restore 168
#pragma warning restore 219
#pragma warning restore 162
#pragma warning restore SA1129 // Do not use default value type constructor
#pragma warning restore SA1309 // Field names should not begin with underscore
#pragma warning restore SA1312 // Variable names should begin with lower-case letter
#pragma warning restore SA1403 // File may only contain a single namespace
