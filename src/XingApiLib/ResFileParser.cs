/*
 * Reads a text layout file that describes a transaction's input and output records, and builds a
 * ResLayout of blocks made of fixed-width fields with byte offsets. ResParser.Load turns a file
 * name into a path and returns the layout cached for that path, parsing the file on first use.
 * ParseFile reads the lines once, using flags to track where it is. A ".Func," line sets the code
 * and header options. BEGIN_DATA_MAP and END_DATA_MAP bound the section where a header line opens
 * a block and the lines between begin and end add fields to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace XingApiLib
{
    public sealed class ResFieldDef
    {
        public string Name;
        public string Type; // "char" | "number" | "long"
        /// <summary>
        /// Width of the field in bytes; for number fields only the part before the dot counts, so a
        /// size of "15.2" gives 15.
        /// </summary>
        public int ByteSize;
        public int DecDigits; // for number fields, decimal part
        /// <summary>
        /// Set from the block's RecordSize before the field is added, so the first field sits at 0
        /// and fields follow each other without gaps.
        /// </summary>
        public int Offset; // byte offset in record
    }

    public sealed class ResBlockDef
    {
        public string Name;
        public bool IsInput;
        public bool IsOccurs;
        /// <summary>
        /// Sum of ByteSize over the fields kept, built up while fields are parsed.
        /// </summary>
        public int RecordSize;
        public List<ResFieldDef> Fields = new List<ResFieldDef>();
        /// <summary>
        /// Case-insensitive lookup by field name or alias; the first field registered under a key
        /// keeps it.
        /// </summary>
        public Dictionary<string, ResFieldDef> FieldMap =
            new Dictionary<string, ResFieldDef>(StringComparer.OrdinalIgnoreCase);
    }

    public sealed class ResLayout
    {
        public string TrCode;
        public bool HasAttr;
        /// <summary>
        /// Stays 'A' unless the .Func line has a headtype= token, which sets it to the upper-cased
        /// character right after the prefix.
        /// </summary>
        public char HeadType = 'A';
        public List<ResBlockDef> Blocks = new List<ResBlockDef>();
        public Dictionary<string, ResBlockDef> BlockMap =
            new Dictionary<string, ResBlockDef>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Filters Blocks each time it is enumerated, so it reflects the list's contents at that
        /// moment.
        /// </summary>
        public IEnumerable<ResBlockDef> InputBlocks
        {
            get
            {
                return Blocks.Where(b => b.IsInput);
            }
        }

        public IEnumerable<ResBlockDef> OutputBlocks
        {
            get
            {
                return Blocks.Where(b => !b.IsInput);
            }
        }

        /// <summary>
        /// Output block that comes last in file order, or null when every block is an input block
        /// or there are none.
        /// </summary>
        public ResBlockDef LastOutputBlock
        {
            get
            {
                ResBlockDef last = null;
                foreach (ResBlockDef b in Blocks)
                {
                    if (!b.IsInput)
                    {
                        last = b;
                    }
                }
                return last;
            }
        }
    }

    public static class ResParser
    {
        /// <summary>
        /// Shared by every caller and keyed by resolved path without regard to case; entries are
        /// never removed, so an empty layout from a missing or unreadable file is kept too.
        /// </summary>
        private static readonly Dictionary<string, ResLayout> _cache =
            new Dictionary<string, ResLayout>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A null or empty name returns a new empty layout that is not cached.
        /// </summary>
        public static ResLayout Load(string resFileName)
        {
            if (string.IsNullOrEmpty(resFileName))
            {
                return new ResLayout();
            }
            resFileName = HEALER.LocalPath.Map(resFileName); // C:\LS_SEC\xingAPI → 설정된 폴더

            // Relative names are resolved against the application's base directory.
            string path = Path.IsPathRooted(resFileName)
                ? resFileName
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, resFileName);

            // When the first candidate is missing, the same name is tried under the mapped default
            // folder; if that is missing too, the first path is kept and ParseFile returns an
            // empty layout.
            if (!File.Exists(path))
            {
                string fallback = Path.Combine(HEALER.LocalPath.Map("C:\\LS_SEC\\xingAPI"), resFileName);
                if (File.Exists(fallback))
                {
                    path = fallback;
                }
            }

            // Lookup and parse run under one lock, so concurrent callers parse a given path only
            // once.
            lock (_cache)
            {
                ResLayout cached;
                if (_cache.TryGetValue(path, out cached))
                {
                    return cached;
                }
                ResLayout layout = ParseFile(path);
                _cache[path] = layout;
                return layout;
            }
        }

        private static ResLayout ParseFile(string path)
        {
            ResLayout layout = new ResLayout();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path, Encoding.Default);
            }
            catch
            {
                // Any read failure gives an empty layout.
                return layout;
            }

            // Block being built; it is only added to the layout when its closing end line arrives.
            ResBlockDef current = null;
            bool inDataMap = false;
            bool inBlock = false;

            foreach (string rawLine in lines)
            {
                string line = rawLine.Trim();
                if (string.IsNullOrEmpty(line))
                {
                    continue;
                }

                if (line.StartsWith(".Func,", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = line.Split(',');
                    if (parts.Length >= 3)
                    {
                        // TrCode is the third comma field cut at its first semicolon; for
                        // ".Func,x,t1234;,attr,headtype=B" this gives "t1234", HasAttr true and
                        // HeadType 'B'.
                        layout.TrCode = parts[2].Trim().Split(';')[0].Trim();
                    }
                    foreach (string part in parts)
                    {
                        string token = part.Trim();
                        if (token.Equals("attr", StringComparison.OrdinalIgnoreCase))
                        {
                            layout.HasAttr = true;
                        }
                        // The length check makes sure a character follows the nine-character
                        // "headtype=" prefix.
                        if (token.StartsWith("headtype=", StringComparison.OrdinalIgnoreCase) && token.Length >= 10)
                        {
                            layout.HeadType = char.ToUpper(token[9]);
                        }
                    }
                }
                else if (line.StartsWith("BEGIN_DATA_MAP", StringComparison.OrdinalIgnoreCase))
                {
                    inDataMap = true;
                }
                else if (line.StartsWith("END_DATA_MAP", StringComparison.OrdinalIgnoreCase))
                {
                    inDataMap = false;
                }
                else if (inDataMap)
                {
                    // The length limits match only short lines such as "begin" or "end;", so
                    // longer lines that start with these words are parsed as headers or fields.
                    if (line.StartsWith("begin", StringComparison.OrdinalIgnoreCase) && line.Length <= 6)
                    {
                        inBlock = true;
                    }
                    else if (line.StartsWith("end", StringComparison.OrdinalIgnoreCase) && line.Length <= 4 && inBlock)
                    {
                        // An end line that closes a block not opened by a header adds nothing.
                        inBlock = false;
                        if (current != null)
                        {
                            layout.Blocks.Add(current);
                            // A later block with the same name replaces the earlier one in
                            // BlockMap, while Blocks keeps both.
                            layout.BlockMap[current.Name] = current;
                            current = null;
                        }
                    }
                    else if (!inBlock)
                    {
                        // Header lines need at least three fields before any ';'; a third field
                        // starting with "i" marks input, and any field equal to "occurs" marks the
                        // block as repeating.
                        int semi = line.IndexOf(';');
                        string[] parts = (semi >= 0 ? line.Substring(0, semi) : line).Split(',');
                        if (parts.Length >= 3)
                        {
                            string blockName = parts[0].Trim();
                            bool isInput = parts[2].Trim().StartsWith("i", StringComparison.OrdinalIgnoreCase);
                            bool isOccurs = parts.Any(p => p.Trim().Equals("occurs", StringComparison.OrdinalIgnoreCase));
                            current = new ResBlockDef
                            {
                                Name = blockName,
                                IsInput = isInput,
                                IsOccurs = isOccurs
                            };
                        }
                    }
                    else
                    {
                        int semi = line.IndexOf(';');
                        string[] parts = (semi >= 0 ? line.Substring(0, semi) : line).Split(',');
                        // The first field is ignored; the name, alias, type and size follow, and
                        // lines are skipped when they have fewer than five fields or no header has
                        // opened a block.
                        if (parts.Length >= 5 && current != null)
                        {
                            string fieldName = parts[1].Trim();
                            string aliasName = parts[2].Trim();
                            string type = parts[3].Trim().ToLowerInvariant();
                            string sizeText = parts[4].Trim();
                            int byteSize = 0;
                            int decDigits = 0;

                            // Sizes for char and long are whole numbers; every other type is read
                            // as "width.decimals".
                            if (type == "char" || type == "long")
                            {
                                int.TryParse(sizeText, out byteSize);
                            }
                            else
                            {
                                // For "15.2" this gives ByteSize 15 and DecDigits 2; parts that
                                // cannot be parsed stay 0.
                                string[] sizeParts = sizeText.Split('.');
                                int.TryParse(sizeParts[0], out byteSize);
                                if (sizeParts.Length >= 2)
                                {
                                    int.TryParse(sizeParts[1], out decDigits);
                                }
                            }

                            // Fields whose size is zero or cannot be parsed are dropped and do not
                            // move the offset.
                            if (byteSize > 0)
                            {
                                ResFieldDef field = new ResFieldDef
                                {
                                    Name = fieldName,
                                    Type = type,
                                    ByteSize = byteSize,
                                    DecDigits = decDigits,
                                    Offset = current.RecordSize
                                };
                                current.RecordSize += byteSize;
                                current.Fields.Add(field);
                                if (!current.FieldMap.ContainsKey(fieldName))
                                {
                                    current.FieldMap[fieldName] = field;
                                }
                                // The alias is registered only when it is non-empty, differs from
                                // the name and is not already a key.
                                if (!string.IsNullOrEmpty(aliasName)
                                    && !aliasName.Equals(fieldName, StringComparison.OrdinalIgnoreCase)
                                    && !current.FieldMap.ContainsKey(aliasName))
                                {
                                    current.FieldMap[aliasName] = field;
                                }
                            }
                        }
                    }
                }
            }

            // A block still open when the file ends is not added.
            return layout;
        }
    }
}
