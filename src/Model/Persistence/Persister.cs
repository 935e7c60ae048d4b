/*
 * Saves and restores the programming canvas as JSON: strips of chained instructions, parameters
 * lying loose on the canvas, and comment blocks. WriteViewsToJson emits each item with its
 * position measured from the content area's bottom-left world corner. ReadSceneFromJson walks the
 * same layout token by token with a forward-only JsonReader, creates views through the AppManager
 * factories, and adds back the corner kept in the shared static positionOffset. Each Read helper
 * consumes tokens until the EndArray or EndObject that closes its own level, so a nested object
 * must be fully consumed by its own helper before control returns.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Views;
using System;
using Managers;
using Hardware;

namespace Model.Persistence
{
    public static class Persister
    {
        /// <summary>
        /// Bottom-left world corner of the canvas content, set at the start of every read and
        /// write. The read helpers depend on it, so they give meaningful positions only after
        /// ReadSceneFromJson has set it.
        /// </summary>
        static Vector2 positionOffset;

        public static void ReadSceneFromJson(string json, ProgrammingCanvas programmingCanvas)
        {
            // GetWorldCorners fills the corners in the order bottom-left, top-left, top-right,
            // bottom-right, so corners[0] is the origin that saved positions are measured from.
            Vector3[] corners = new Vector3[4]; 
            programmingCanvas.Content.GetComponent<RectTransform>().GetWorldCorners(corners);
            positionOffset = new Vector2(corners[0].x, corners[0].y);

            JsonReader reader = new JsonTextReader(new StringReader(json));
            // Top-level scan: the three section names are dispatched to their readers and every
            // other token is skipped, so sections may come in any order or be absent.
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strips")
                {
                    ReadStripsArray(reader);
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "DetachedParameters")
                {
                    ReadDetachedParametersArray(reader);
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Comments")
                {
                    ReadCommentsArray(reader);
                }
            }

            reader.Close();
        }

        /// <summary>
        /// Each array element is a wrapper object holding one "Comment" property. The wrapper's own
        /// start and end tokens fall through here and are skipped until the array closes.
        /// </summary>
        static void ReadCommentsArray(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Comment")
                {
                    ReadCommentObject(reader);
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Position properties must precede "CommentValue", because the view is created and placed
        /// with whatever x and y have been read by then; WriteViewsToJson writes them in that
        /// order.
        /// </summary>
        static void ReadCommentObject(JsonReader reader)
        {
            float x = 0f;
            float y = 0f;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position X")
                {
                    if (reader.Read())
                    {
                        // TryParse writes 0 on failure, so a coordinate that cannot be read
                        // becomes 0.
                        if (float.TryParse(reader.Value.ToString(), out x))
                        {
                        }
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position Y")
                {
                    if (reader.Read())
                    {
                        if (float.TryParse(reader.Value.ToString(), out y))
                        {
                        }
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "CommentValue")
                {
                    if (reader.Read())
                    {
                        // Example: a stored X of 30 and Y of 30, with the content corner now at
                        // (100, 50), places the comment at (130, 80).
                        CommentBlockView commentBlockView = AppManager.Instance.CommentBlockViewFactory.CreateCommentBlockView();
                        commentBlockView.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
                        commentBlockView.SetPositionInstantly(positionOffset + new Vector2(x, y));
                        commentBlockView.SetTextFromLoading((string)reader.Value);
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        static void ReadDetachedParametersArray(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "DetachedParameter")
                {
                    ReadDetachedParameterObject(reader);
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// The parameter view is placed as soon as "Parameter" has been read, so the coordinates
        /// must come first. CreateParameterView returns after the parameter's own closing brace,
        /// and the next EndObject ends this detached entry.
        /// </summary>
        static void ReadDetachedParameterObject(JsonReader reader)
        {
            float x = 0f;
            float y = 0f;
            ParameterBlockView cachedParameterView = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position X")
                {
                    if (reader.Read())
                    {
                        if (float.TryParse(reader.Value.ToString(), out x))
                        {
                        }
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position Y")
                {
                    if (reader.Read())
                    {
                        if (float.TryParse(reader.Value.ToString(), out y))
                        {
                        }
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Parameter")
                {
                    cachedParameterView = CreateParameterView(reader);
                    cachedParameterView.SetPositionInstantly(positionOffset + new Vector2(x, y));
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        static void ReadStripsArray(JsonReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip")
                {
                    ReadStripObject(reader);
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Reads one strip, its position and then its instruction chain. The position is applied to
        /// the first instruction's block view, matching how WriteViewsToJson measures it from the
        /// first instruction.
        /// </summary>
        static void ReadStripObject(JsonReader reader)
        {
            float x = 0f;
            float y = 0f;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position X")
                {
                    if (reader.Read())
                    {
                        if (float.TryParse(reader.Value.ToString(), out x))
                        {
                        }
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Position Y")
                {
                    if (reader.Read())
                    {
                        if (float.TryParse(reader.Value.ToString(), out y))
                        {
                        }
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Strip Instructions")
                {
                    // Expects at least one instruction, because an empty array returns null here.
                    InstructionView firstInstructionView = ReadStripInstructionsArray(reader);
                    firstInstructionView.InstructionBlockView.SetPositionInstantly(positionOffset + new Vector2(x, y));
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the chain by pointing the previous instruction's NextInstruction at each newly
        /// read one, then returns the head, or null for an empty array. Example: A, B, C gives
        /// A.Next = B and B.Next = C, and returns A.
        /// </summary>
        static InstructionView ReadStripInstructionsArray(JsonReader reader)
        {
            InstructionView firstInstructionView = null;
            InstructionView lastInstructionView = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Instruction")
                {
                    InstructionView currentInstructionView = ReadInstructionObject(reader);
                    if (lastInstructionView == null)
                    {
                        lastInstructionView = currentInstructionView;
                        firstInstructionView = currentInstructionView;
                    }
                    else
                    {
                        lastInstructionView.InstructionBlockView.Instruction.NextInstruction = currentInstructionView.InstructionBlockView.Instruction;
                        lastInstructionView = currentInstructionView;
                    }
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return firstInstructionView;
                }
            }
            return firstInstructionView;
        }

        /// <summary>
        /// The view is created on "InstructionType", so that property must come first; every later
        /// property goes through instructionBlockView and would throw while it is still null. The
        /// method returns at the first EndObject it sees, so Parameter, Port and loop contents must
        /// be consumed by their own readers.
        /// </summary>
        static InstructionView ReadInstructionObject(JsonReader reader)
        {
            InstructionView instructionView = null;
            InstructionBlockView instructionBlockView = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "InstructionType")
                {
                    if (reader.Read())
                    {
                        // Int32.Parse throws on a token that is not an integer, which aborts the
                        // whole load. The integer is cast straight to InstructionType.
                        var instructionTypeInt = Int32.Parse(reader.Value.ToString());
                        var instructionType = (InstructionType)instructionTypeInt;

                        GameObject prefab = AppManager.Instance.InstructionViewFactory.CreateView(instructionType);
                        instructionView = prefab.GetComponent<InstructionView>();
                        instructionBlockView = AppManager.Instance.InstructionBlockViewFactory.CreateInstructionBlockView(instructionView, instructionType, false);
                        prefab.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "InstructionOnKey")
                {
                    if (reader.Read())
                    {
                        instructionBlockView.OnInputFieldChange((string)reader.Value);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Mode")
                {
                    if (reader.Read())
                    {
                        instructionBlockView.Instruction.Mode = (string)reader.Value;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Port")
                {
                    // OnLongPress is called on the block view right after the port is assigned,
                    // just as CreateParameterView does for parameters.
                    instructionBlockView.Instruction.Port = HardwarePort.ReadPortObject(reader);
                    instructionBlockView.OnLongPress();
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Parameter")
                {
                    ParameterBlockView parameterView = CreateParameterView(reader);
                    // Reuses the parameter reader for attached parameters. The view is created on
                    // the canvas, and its model is then attached to this instruction.
                    instructionBlockView.Instruction.Parameter = parameterView.Parameter;
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Loop Inner Instructions")
                {
                    // Only a loop instruction reads the nested array. The array's head is snapped
                    // in as the leftmost inner instruction, and the rest of the body follows
                    // through NextInstruction links.
                    if (instructionBlockView.Instruction.IsLoop() == true)
                    {
                        InstructionView firstInstructionView = ReadLoopInnerInstructionsArray(reader);
                        var loopInstruction = instructionBlockView.Instruction as LoopInstruction;
                        loopInstruction.SnapInsideAsLeftmostInstruction(firstInstructionView.InstructionBlockView.Instruction);
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    return instructionView;
                }
            }
            return instructionView;
        }

        /// <summary>
        /// Uses the same chaining as ReadStripInstructionsArray, here for a loop's body. Because
        /// this calls back into ReadInstructionObject, loops nested inside loops are read too.
        /// </summary>
        static InstructionView ReadLoopInnerInstructionsArray(JsonReader reader)
        {
            InstructionView firstInstructionView = null;
            InstructionView lastInstructionView = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Instruction")
                {
                    InstructionView currentInstructionView = ReadInstructionObject(reader);
                    if (lastInstructionView == null)
                    {
                        lastInstructionView = currentInstructionView;
                        firstInstructionView = currentInstructionView;
                    }
                    else
                    {
                        lastInstructionView.InstructionBlockView.Instruction.NextInstruction = currentInstructionView.InstructionBlockView.Instruction;
                        lastInstructionView = currentInstructionView;
                    }
                }
                else if (reader.TokenType == JsonToken.EndArray)
                {
                    return firstInstructionView;
                }
            }
            return firstInstructionView;
        }

        // This function reads out stardalone parameter objects
        // not directly connected to an instruction that had Mode,
        // Value or Port set
        static ParameterBlockView CreateParameterView(JsonReader reader)
        {
            ParameterBlockView parameterBlockView = null;
            Parameter parameter = null;

            while (reader.Read())
            {
                if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "ParameterType")
                {
                    if (reader.Read())
                    {
                        var parameterTypeInt = Int32.Parse(reader.Value.ToString());
                        var parameterType = (ParameterType)parameterTypeInt;

                        // The factory supplies per-type defaults such as sensor modes and starting
                        // text, which the stored Mode and RawValue then override when present.
                        parameter = ParameterFactory.Instance.CreateParameter(parameterType);
                        parameterBlockView = AppManager.Instance.ParameterBlockViewFactory.CreateParameterBlockView(parameter);
                        parameterBlockView.transform.SetParent(ProgrammingCanvas.Instance.Content.transform, false);
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Mode")
                {
                    if (reader.Read())
                    {
                        parameter.Mode = (string)reader.Value;
                    }
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "Port")
                {
                    parameter.Port = HardwarePort.ReadPortObject(reader);
                    parameterBlockView.OnLongPress();
                }
                else if (reader.TokenType == JsonToken.PropertyName && (string)reader.Value == "RawValue")
                {
                    if (reader.Read())
                    {
                        parameter.Value = (string)reader.Value;
                    }
                }
                else if (reader.TokenType == JsonToken.EndObject)
                {
                    return parameterBlockView;
                }
            }
            return parameterBlockView;
        }

        /// <summary>
        /// Produces the layout ReadSceneFromJson expects: an object with Strips, DetachedParameters
        /// and Comments arrays, each element a wrapper holding one named object whose coordinates
        /// come first. The method also refreshes positionOffset.
        /// </summary>
        public static string WriteViewsToJson(List<Instruction> strips, List<Parameter> detachedParameters, List<CommentBlockView> comments)
        {
            Vector3[] corners = new Vector3[4]; 
            ProgrammingCanvas.Instance.Content.GetComponent<RectTransform>().GetWorldCorners(corners);
            positionOffset = new Vector2(corners[0].x, corners[0].y);

            StringBuilder sb = new StringBuilder();
            StringWriter sw = new StringWriter(sb);
            JsonWriter writer = new JsonTextWriter(sw);

            writer.WriteStartObject();

            writer.WritePropertyName("Strips");
            writer.WriteStartArray();

            foreach (var strip in strips)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("Strip");
                {
                    writer.WriteStartObject();
                    // The strip's position is the first instruction's InstructionView position
                    // relative to the content corner. Example: with the corner at (-200, -150) and
                    // the view at (-50, 0), X 150 and Y 150 are stored.
                    Vector3 p = strip.View.InstructionView.transform.position - corners[0];

                    writer.WritePropertyName("Strip Position X");
                    writer.WriteValue(p.x);

                    writer.WritePropertyName("Strip Position Y");
                    writer.WriteValue(p.y);

                    writer.WritePropertyName("Strip Instructions");
                    writer.WriteStartArray();

                    Instruction instruction = strip;

                    // Walks the chain from the strip's head. A NextInstruction that is not an
                    // Instruction ends the walk, because the as cast yields null.
                    while (instruction != null)
                    {
                        // Each instruction sits in its own wrapper object. The reader skips the
                        // wrapper braces and looks for an "Instruction" property inside, so
                        // Instruction.ToJson has to write one.
                        writer.WriteStartObject();
                        instruction.ToJson(writer);
                        instruction = instruction.NextInstruction as Instruction;
                        writer.WriteEndObject();
                    }

                    writer.WriteEndArray();
                    writer.WriteEndObject();
                }

                writer.WriteEndObject();
            }

            writer.WriteEndArray();

            writer.WritePropertyName("DetachedParameters");
            writer.WriteStartArray();

            foreach (Parameter p in detachedParameters)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("DetachedParameter");
                {
                    writer.WriteStartObject();
                    // Detached parameters are measured from their view's transform, so each one
                    // needs a View here.
                    Vector3 position = p.View.transform.position - corners[0];

                    writer.WritePropertyName("Strip Position X");
                    writer.WriteValue(position.x);

                    writer.WritePropertyName("Strip Position Y");
                    writer.WriteValue(position.y);

                    // Writes the "Parameter" property after the coordinates, which is the order
                    // ReadDetachedParameterObject needs.
                    p.ToJson(writer);
                    writer.WriteEndObject();
                }

                writer.WriteEndObject();
            }

            writer.WriteEndArray();

            writer.WritePropertyName("Comments");
            writer.WriteStartArray();

            foreach (CommentBlockView comment in comments)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("Comment");
                writer.WriteStartObject();
                Vector3 position = comment.transform.position - corners[0];

                writer.WritePropertyName("Strip Position X");
                writer.WriteValue(position.x);

                writer.WritePropertyName("Strip Position Y");
                writer.WriteValue(position.y);

                writer.WritePropertyName("CommentValue");
                // Stores the comment's visible text; ReadCommentObject hands it back through
                // SetTextFromLoading.
                writer.WriteValue(comment.Text.text);

                writer.WriteEndObject();
                writer.WriteEndObject();
            }

            writer.WriteEndArray();

            writer.WriteEndObject();

            // The StringWriter was built over sb, so this returns all the JSON written above.
            return sw.ToString();
        }
    }
}
