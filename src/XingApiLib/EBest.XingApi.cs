/*
 * Sends fixed-width requests built from a layout loaded by ResParser and turns the replies back
 * into per-block records. Callers set ResFileName, fill the space-padded input buffers with
 * SetFieldData, then call Request or RequestService. The static Dispatch methods receive packets
 * from the client and use the shared _activeRequests map to route each one by request id to the
 * RawQuery that sent it. HandleBlock or HandleNonBlockData splits the payload into records,
 * removes one-byte attribute separators when the layout has them, records the continuation state
 * and raises ReceiveData, after which callers read values with the GetFieldData methods. Finished
 * requests are kept in a second map for a while so that late messages still reach their query, and
 * RealDataHelper parses trimmed text fields out of raw byte arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace XingApiLib
{
    /// <summary>
    /// Each instance owns its input buffers, output records and continuation key, guarded by
    /// _stateSync. The routing maps are static and shared by all instances.
    /// </summary>
    public sealed class RawQuery
    {
        /// <summary>
        /// Optional sink for diagnostic text from HandleBlock and HandleNonBlockData; when it is
        /// null, nothing is logged.
        /// </summary>
        public static Action<string> DebugLog;

        private readonly XingApiClient _client;
        private ResLayout _layout;
        /// <summary>
        /// Set by Request from the comp_yn input field. When it is true, HandleBlock stores each
        /// occurs block as one unsplit entry so that Decompress can expand it later.
        /// </summary>
        private bool _compressedResponse;

        /// <summary>
        /// Maps a request id to the query that sent it, and every access locks this dictionary.
        /// Entries are added when a send succeeds and removed on the final block, on release, on an
        /// error message or on timeout.
        /// </summary>
        private static readonly Dictionary<int, RawQuery> _activeRequests = new Dictionary<int, RawQuery>();

        /// <summary>
        /// Maps a request id to its query and completion time, so DispatchMessage can still route a
        /// message that arrives after the request left _activeRequests. It is only touched while
        /// the _activeRequests lock is held.
        /// </summary>
        private static readonly Dictionary<int, KeyValuePair<RawQuery, DateTime>> _recentlyCompleted = new Dictionary<int, KeyValuePair<RawQuery, DateTime>>();
        
        /// <summary>
        /// Callers hold the _activeRequests lock. Pruning starts only when there are more than 64
        /// entries, and it removes only entries older than 60 seconds, so the map can stay above 64
        /// if all entries are recent. Example: with 65 entries of which 10 are stale, 55 remain and
        /// the new one makes 56.
        /// </summary>
        private static void ParkCompletedRequest(int reqId, RawQuery rq)
        {
            if (_recentlyCompleted.Count > 64)
            {
                var staleCutoff = DateTime.Now.AddSeconds(-60);
                // Stale keys are collected first because removing entries while enumerating the
                // dictionary would throw.
                List<int> stale = null;
                foreach (var kv in _recentlyCompleted)
                    if (kv.Value.Value < staleCutoff) (stale ?? (stale = new List<int>())).Add(kv.Key);
                if (stale != null) foreach (var k in stale) _recentlyCompleted.Remove(k);
            }
            _recentlyCompleted[reqId] = new KeyValuePair<RawQuery, DateTime>(rq, DateTime.Now);
        }

        /// <summary>
        /// False while no layout has been loaded.
        /// </summary>
        public bool HasAttr => _layout?.HasAttr ?? false;

        /// <summary>
        /// When true, a new Request unregisters this instance's previous request id, so
        /// DispatchResponse ignores any packets that still arrive for it.
        /// </summary>
        public bool DropSupersededResponses { get; set; }
        /// <summary>
        /// True when the final block of the last response carried a continue flag of "1"; calling
        /// Request(true) then sends the stored _continueKey.
        /// </summary>
        public bool IsNext { get; private set; }

        public event Action<string> ReceiveData;
        public event Action<string, string, bool> ReceiveMessage;
        public event Action<int, string, string, bool> ReceiveMessageEx;

        /// <summary>
        /// Holds one record-sized buffer per input block name, prefilled with spaces; block names
        /// are compared case-insensitively.
        /// </summary>
        private readonly Dictionary<string, byte[]> _inBufs =
            new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Maps an output block name to one byte array per occurrence, or to a single raw entry
        /// when the data was compressed or could not be split.
        /// </summary>
        private readonly Dictionary<string, List<byte[]>> _outRecords =
            new Dictionary<string, List<byte[]>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Names of the output blocks seen since the last request. HandleBlock uses it to detect
        /// completion, and DispatchRelease uses it to decide whether to raise ReceiveData.
        /// </summary>
        private readonly HashSet<string> _receivedBlocks =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Stays -1 until the first successful Request.
        /// </summary>
        private int _lastReqId = -1;
        private readonly object _stateSync = new object();

        /// <summary>
        /// Continuation key taken from the last completed response; it is empty unless IsNext is
        /// true.
        /// </summary>
        private string _continueKey = "";

        public RawQuery(XingApiClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Loading a layout rebuilds the input buffers and discards any values set earlier, so set
        /// this before any call to SetFieldData.
        /// </summary>
        public string ResFileName
        {
            set
            {
                _layout = ResParser.Load(value);
                InitInBuffers();
            }
        }

        /// <summary>
        /// Each buffer is exactly RecordSize bytes, so an input block holds a single occurrence.
        /// </summary>
        private void InitInBuffers()
        {
            _inBufs.Clear();
            if (_layout == null) return;
            
            foreach (var block in _layout.InputBlocks)
            {
                var buf = new byte[block.RecordSize];
                for (int i = 0; i < buf.Length; i++) buf[i] = (byte)' ';
                _inBufs[block.Name] = buf;
            }
        }

        /// <summary>
        /// Does nothing when the layout, block, field or buffer is missing. The write position is
        /// RecordSize * occNo + field offset, and writes that would pass the end of the one-record
        /// buffer are dropped. Example: with RecordSize 20 and a 6-byte field at offset 4, occNo 0
        /// writes bytes 4 to 9. WriteField can throw on numeric values that are too wide.
        /// </summary>
        public void SetFieldData(string blockName, string fieldName, int occNo, string value)
        {
            if (_layout == null) return;
            if (!_layout.BlockMap.TryGetValue(blockName, out var blockDef)) return;
            if (!blockDef.FieldMap.TryGetValue(fieldName, out var fieldDef)) return;
            if (!_inBufs.TryGetValue(blockName, out var buf)) return;

            int offset = blockDef.RecordSize * occNo + fieldDef.Offset;
            if (offset + fieldDef.ByteSize > buf.Length) return;

            WriteField(buf, offset, fieldDef, value ?? "");
        }

        /// <summary>
        /// Returns "" for any missing layout, block, field or occurrence. The bytes are decoded
        /// with Encoding.Default, clipped at the record end, and only trailing NULs are trimmed, so
        /// space padding is kept. For a compressed block that has not yet been passed to
        /// Decompress, occurrence 0 is the compressed bytes.
        /// </summary>
        public string GetFieldData(string blockName, string fieldName, int occNo)
        {
            if (_layout == null) return "";
            if (!_layout.BlockMap.TryGetValue(blockName, out var blockDef)) return "";
            if (!blockDef.FieldMap.TryGetValue(fieldName, out var fieldDef)) return "";
            if (!_outRecords.TryGetValue(blockName, out var records)) return "";
            if (occNo < 0 || occNo >= records.Count) return "";

            byte[] rec = records[occNo];
            int len = Math.Min(fieldDef.ByteSize, rec.Length - fieldDef.Offset);
            if (len <= 0) return "";

            return System.Text.Encoding.Default.GetString(rec, fieldDef.Offset, len).TrimEnd('\0');
        }

        /// <summary>
        /// Text that fails to parse gives 0, which looks the same as a real zero; the Long and
        /// Double variants behave the same way.
        /// </summary>
        public int GetFieldDataInt(string blockName, string fieldName, int occNo)
        {
            string s = GetFieldData(blockName, fieldName, occNo).Trim();
            int.TryParse(s, out int result);
            return result;
        }

        public long GetFieldDataLong(string blockName, string fieldName, int occNo)
        {
            string s = GetFieldData(blockName, fieldName, occNo).Trim();
            long.TryParse(s, out long result);
            return result;
        }

        public double GetFieldDataDouble(string blockName, string fieldName, int occNo)
        {
            string s = GetFieldData(blockName, fieldName, occNo).Trim();
            double.TryParse(s, out double result);
            return result;
        }

        /// <summary>
        /// Returns the stored array itself, so changing it also changes what GetFieldData reads
        /// later.
        /// </summary>
        public byte[] GetRawRecord(string blockName, int occNo = 0)
        {
            if (!_outRecords.TryGetValue(blockName, out var records)) return null;
            if (occNo < 0 || occNo >= records.Count) return null;
            return records[occNo];
        }

        public int GetBlockCount(string blockName)
        {
            if (_outRecords.TryGetValue(blockName, out var records))
                return records.Count;
            return 0;
        }

        /// <summary>
        /// Returns -1 when there is no layout, no client or no input block; otherwise it returns
        /// the client's id and registers this query only when that id is non-negative. Output state
        /// is cleared and the continuation key is captured under the lock, and only the first input
        /// block is sent.
        /// </summary>
        public int Request(bool isNext = false)
        {
            if (_layout == null || _client == null) return -1;

            string contKey;
            lock (_stateSync)
            {
                _outRecords.Clear();
                _receivedBlocks.Clear();
                IsNext = false;
                _compressedResponse = false;

                // Every input block that defines comp_yn overwrites the flag, so the last such
                // block decides it, judged only by the first byte of the field.
                foreach (var blockDef in _layout.InputBlocks)
                {
                    if (blockDef.FieldMap.ContainsKey("comp_yn") &&
                        _inBufs.TryGetValue(blockDef.Name, out byte[] inputBuf))
                    {
                        var compField = blockDef.FieldMap["comp_yn"];
                        if (compField.Offset < inputBuf.Length)
                        {
                            char flag = (char)inputBuf[compField.Offset];
                            _compressedResponse = (flag == 'Y' || flag == 'y');
                        }
                    }
                }

                // Read under the lock because HandleBlock, which may run on another thread,
                // rewrites _continueKey.
                contKey = isNext ? _continueKey : "";
            }

            var inputBlock = _layout.InputBlocks.FirstOrDefault();
            if (inputBlock == null) return -1;

            // When there is no attribute layout, the live input buffer is passed to the client as
            // it is.
            byte[] rawInput = _inBufs.TryGetValue(inputBlock.Name, out var buf) ? buf : new byte[0];

            if (_layout.HasAttr && inputBlock.Fields.Count > 0)
                rawInput = InsertAttrSeparators(rawInput, inputBlock);

            int reqId = _client.Request(_layout.TrCode, rawInput, isNext, contKey, 30);

            if (reqId >= 0)
            {
                lock (_stateSync)
                {
                    // Removes the previous entry only when it still points to this instance, so an
                    // id reused by another query is left alone.
                    if (DropSupersededResponses && _lastReqId >= 0 && _lastReqId != reqId)
                    {
                        lock (_activeRequests)
                        {
                            if (_activeRequests.TryGetValue(_lastReqId, out RawQuery old) && ReferenceEquals(old, this))
                                _activeRequests.Remove(_lastReqId);
                        }
                    }
                    _lastReqId = reqId;
                }

                lock (_activeRequests)
                {
                    _activeRequests[reqId] = this;
                }
            }

            return reqId;
        }

        /// <summary>
        /// Widens a packed record by placing one space byte after each field. Example: fields of 3
        /// and 2 bytes in a 5-byte record give 7 bytes, with the field bytes at 0–2 and 4–5 and
        /// spaces at 3 and 6.
        /// </summary>
        private byte[] InsertAttrSeparators(byte[] packed, ResBlockDef blockDef)
        {
            int fieldCount = blockDef.Fields.Count;
            var result = new byte[blockDef.RecordSize + fieldCount];

            for (int i = 0; i < result.Length; i++) result[i] = (byte)' ';

            int readPos = 0, writePos = 0;
            foreach (var field in blockDef.Fields)
            {
                Array.Copy(packed, readPos, result, writePos, field.ByteSize);
                readPos += field.ByteSize;
                writePos += field.ByteSize + 1;
            }

            return result;
        }

        /// <summary>
        /// Registers this instance as the real-search handler for trCode, replacing any earlier
        /// handler for that code. Non-empty data is sent as given; when data is empty and a layout
        /// is loaded, the first input block's buffer is sent instead. IsNext and the compression
        /// flag are not reset here.
        /// </summary>
        public int RequestService(string trCode, string data)
        {
            if (_client == null) return -1;

            lock (_stateSync)
            {
                _outRecords.Clear();
                _receivedBlocks.Clear();
            }

            if (!string.IsNullOrEmpty(trCode))
            {
                lock (_realSearchHandlers)
                {
                    _realSearchHandlers[trCode] = this;
                }
            }

            int reqId;
            if (string.IsNullOrEmpty(data) && _layout != null)
            {
                var inputBlockSvc = _layout.InputBlocks.FirstOrDefault();
                if (inputBlockSvc != null && _inBufs.TryGetValue(inputBlockSvc.Name, out byte[] inputBuf))
                {
                    byte[] payload = inputBuf;
                    if (_layout.HasAttr && inputBlockSvc.Fields.Count > 0)
                        payload = InsertAttrSeparators(inputBuf, inputBlockSvc);
                    reqId = _client.RequestServiceRaw(trCode, payload);
                }
                else
                {
                    reqId = _client.RequestService(trCode, "");
                }
            }
            else
            {
                reqId = _client.RequestService(trCode, data ?? "");
            }

            if (reqId >= 0)
            {
                lock (_activeRequests)
                {
                    _activeRequests[reqId] = this;
                }
            }

            return reqId;
        }

        /// <summary>
        /// Expands occurrence 0 of a block that was stored compressed and replaces it with one
        /// slice per record. It returns the decompressed length, or -1 on any failure. Example:
        /// with RecordSize 10, 3 fields and attributes, 39 decompressed bytes are a multiple of 13,
        /// so they are stripped to 30 bytes and give 3 records.
        /// </summary>
        public int Decompress(string blockName)
        {
            if (_layout == null || _client == null) return -1;
            if (!_layout.BlockMap.TryGetValue(blockName, out var blockDef)) return -1;

            lock (_stateSync)
            {
                if (!_outRecords.TryGetValue(blockName, out var rawRecords)) return -1;
                if (rawRecords.Count == 0) return -1;

                byte[] raw = rawRecords[0];
                byte[] decompressed = _client.Decompress(raw, raw.Length);

                if (decompressed == null || decompressed.Length == 0) return -1;

                int stride = blockDef.RecordSize;
                if (stride <= 0) return -1;

                int fieldCount = blockDef.Fields.Count;
                int wireStride = stride + fieldCount;

                // Separators are stripped only when the length is an exact multiple of the widened
                // stride; otherwise the bytes are sliced as they are.
                if (_layout.HasAttr && fieldCount > 0 && wireStride > 0 && decompressed.Length % wireStride == 0)
                    decompressed = StripAttrSeparators(decompressed, blockDef);

                // Integer division drops any trailing bytes shorter than one record.
                int recordCount = decompressed.Length / stride;
                if (recordCount <= 0) return -1;

                var finalRecords = new List<byte[]>(recordCount);
                for (int i = 0; i < recordCount; i++)
                {
                    byte[] slice = new byte[stride];
                    Array.Copy(decompressed, i * stride, slice, 0, stride);
                    finalRecords.Add(slice);
                }

                _outRecords[blockName] = finalRecords;
                return decompressed.Length;
            }
        }

        /// <summary>
        /// Called for each data packet. Ids that are not active are dropped, and HandleBlock runs
        /// after the routing lock has been released.
        /// </summary>
        public static void DispatchResponse(RECV_PACKET pkt, byte[] rawData)
        {
            string blockName = (pkt.szBlockName ?? "").Trim();
            string trCode = (pkt.szTrCode ?? "").Trim();

            RawQuery rq;
            lock (_activeRequests)
            {
                if (!_activeRequests.TryGetValue(pkt.nRequestID, out rq))
                    return;
            }

            rq.HandleBlock(pkt, rawData);
        }

        /// <summary>
        /// Completes the request and parks it, then raises ReceiveData only if at least one block
        /// arrived. If HandleBlock already completed the request, its entry is gone and no second
        /// event is raised.
        /// </summary>
        public static void DispatchRelease(int reqId)
        {
            RawQuery rq;

            lock (_activeRequests)
            {
                if (!_activeRequests.TryGetValue(reqId, out rq))
                    return;

                _activeRequests.Remove(reqId);
                ParkCompletedRequest(reqId, rq);
            }

            if (rq._receivedBlocks.Count > 0)
                rq.ReceiveData?.Invoke(rq._layout?.TrCode ?? "");
        }

        /// <summary>
        /// Looks in the active map first, then among recently completed requests. Both message
        /// events are raised. An error on an active request unregisters it without parking it,
        /// while a late message leaves the parked entry in place.
        /// </summary>
        public static void DispatchMessage(int reqId, string msgCode, string msg, bool isError)
        {
            RawQuery rq;
            bool lateCompleted = false;

            lock (_activeRequests)
            {
                if (!_activeRequests.TryGetValue(reqId, out rq))
                    if (_recentlyCompleted.TryGetValue(reqId, out var done))
                    { rq = done.Key; lateCompleted = true; }
            }

            if (rq == null)
            {
                // No query owns this id, so the message is only logged.
                HEALER.MyLog.WriteNetLog(string.Format(
                    "[DispatchMessage] reqId={0} 라우팅 실패(고아 메시지) 코드={1} 에러={2} Msg={3}",
                    reqId, msgCode, isError, msg));
                return;
            }

            rq.ReceiveMessage?.Invoke(msgCode, msg, isError);
            rq.ReceiveMessageEx?.Invoke(reqId, msgCode, msg, isError);

            if (isError && !lateCompleted)
            {
                lock (_activeRequests)
                {
                    _activeRequests.Remove(reqId);
                }
            }
        }

        /// <summary>
        /// Only unregisters the request; no event is raised and nothing is parked, so later
        /// messages for this id are logged as orphans.
        /// </summary>
        public static void DispatchTimeout(int reqId)
        {
            lock (_activeRequests)
            {
                _activeRequests.Remove(reqId);
            }
        }

        /// <summary>
        /// Maps a TR code to its query, case-insensitively. Entries are only added or replaced, by
        /// RequestService.
        /// </summary>
        private static readonly Dictionary<string, RawQuery> _realSearchHandlers =
            new Dictionary<string, RawQuery>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Cuts pushed data into records of the layout's last output block, using RecordSize and no
        /// separator stripping. Output for every other block is cleared, and trailing bytes shorter
        /// than one record are dropped. ReceiveData is raised even when nothing was stored.
        /// Example: RecordSize 50 with 120 bytes gives 2 records.
        /// </summary>
        public static void DispatchRealSearch(string trCode, byte[] rawData)
        {
            RawQuery rq;
            lock (_realSearchHandlers)
            {
                if (!_realSearchHandlers.TryGetValue(trCode, out rq))
                    return;
            }

            if (rq._layout == null)
                return;

            var blocks = rq._layout.OutputBlocks.ToList();
            if (blocks.Count > 0)
            {
                var blockDef = blocks[blocks.Count - 1];

                rq._outRecords.Clear();
                int recSize = blockDef.RecordSize;

                if (recSize > 0 && rawData != null && rawData.Length > 0)
                {
                    int recCount = rawData.Length / recSize;
                    var rawRecords = new List<byte[]>(recCount);
                    for (int i = 0; i < recCount; i++)
                    {
                        byte[] slice = new byte[recSize];
                        Array.Copy(rawData, i * recSize, slice, 0, recSize);
                        rawRecords.Add(slice);
                    }
                    rq._outRecords[blockDef.Name] = rawRecords;
                }
            }

            rq.ReceiveData?.Invoke(trCode);
        }

        /// <summary>
        /// Reverses InsertAttrSeparators. One record is accepted when the length is between
        /// wireRecord and wireRecord + fieldCount, and extra bytes are ignored. Several records
        /// need an exact multiple. Example: RecordSize 10 with 3 fields gives wireRecord 13, so
        /// 13–16 bytes make one record, 39 make three and 20 come back unchanged.
        /// </summary>
        private byte[] StripAttrSeparators(byte[] rawData, ResBlockDef blockDef)
        {
            if (!_layout.HasAttr || blockDef.Fields.Count == 0 || blockDef.RecordSize <= 0)
                return rawData;

            int fieldCount = blockDef.Fields.Count;
            int wireRecord = blockDef.RecordSize + fieldCount;

            if (rawData.Length >= wireRecord && rawData.Length <= wireRecord + fieldCount)
                return StripOneSeparatedRecord(rawData, 0, blockDef);

            if (rawData.Length > wireRecord + fieldCount && rawData.Length % wireRecord == 0)
            {
                int n = rawData.Length / wireRecord;
                var stripped = new byte[blockDef.RecordSize * n];
                for (int r = 0; r < n; r++)
                    Array.Copy(StripOneSeparatedRecord(rawData, r * wireRecord, blockDef), 0,
                               stripped, r * blockDef.RecordSize, blockDef.RecordSize);
                return stripped;
            }

            return rawData;
        }

        /// <summary>
        /// Copies each field and skips the one separator byte after it; the last field's separator
        /// is never read.
        /// </summary>
        private byte[] StripOneSeparatedRecord(byte[] src, int srcOffset, ResBlockDef blockDef)
        {
            var dst = new byte[blockDef.RecordSize];
            int readPos = srcOffset, writePos = 0;
            foreach (var field in blockDef.Fields)
            {
                Array.Copy(src, readPos, dst, writePos, field.ByteSize);
                readPos += field.ByteSize + 1;
                writePos += field.ByteSize;
            }
            return dst;
        }

        /// <summary>
        /// Works on a private copy, so records stored in _outRecords do not share the caller's
        /// array.
        /// </summary>
        private void HandleBlock(RECV_PACKET pkt, byte[] rawData)
        {
            if (_layout == null)
            {
                DebugLog?.Invoke("[HandleBlock] _layout==null!");
                return;
            }

            if (rawData != null && rawData.Length > 0)
            {
                var copy = new byte[rawData.Length];
                Array.Copy(rawData, copy, rawData.Length);
                rawData = copy;
            }

            string blockName = (pkt.szBlockName ?? "").Trim();
            string trCode    = (pkt.szTrCode    ?? "").Trim();

            // An empty block name with HeadType other than 'A' means the whole response arrived in
            // one payload.
            if (string.IsNullOrEmpty(blockName) && _layout.HeadType != 'A')
            {
                HandleNonBlockData(pkt, rawData);
                return;
            }

            bool isLastBlock = false;

            lock (_stateSync)
            {
                if (!string.IsNullOrEmpty(blockName) && _layout.BlockMap.TryGetValue(blockName, out var blockDef))
                {
                    if (rawData != null && rawData.Length > 0)
                    {
                        // Occurs blocks are handled in order: compressed data is kept whole, a
                        // multiple of the wire record is stripped and split, a plain multiple of
                        // up to 2000 records is split, and anything else is kept raw. Example:
                        // RecordSize 10 with 3 fields and attributes makes 26 bytes into 2
                        // records.
                        if (blockDef.IsOccurs && blockDef.RecordSize > 0)
                        {
                            if (_compressedResponse)
                            {
                                _outRecords[blockName] = new List<byte[]> { rawData };
                            }
                            else
                            {
                                int fieldCount = blockDef.Fields.Count;
                                int wireRecord = _layout.HasAttr && fieldCount > 0
                                    ? blockDef.RecordSize + fieldCount
                                    : blockDef.RecordSize;

                                if (rawData.Length >= wireRecord && rawData.Length % wireRecord == 0)
                                {
                                    // Without attributes, wireRecord equals RecordSize and
                                    // StripAttrSeparators returns the data unchanged.
                                    rawData = StripAttrSeparators(rawData, blockDef);

                                    int recCount = rawData.Length / blockDef.RecordSize;
                                    var records = new List<byte[]>(recCount);
                                    for (int i = 0; i < recCount; i++)
                                    {
                                        byte[] rec = new byte[blockDef.RecordSize];
                                        Array.Copy(rawData, i * blockDef.RecordSize, rec, 0, blockDef.RecordSize);
                                        records.Add(rec);
                                    }
                                    _outRecords[blockName] = records;
                                }
                                else if (rawData.Length % blockDef.RecordSize == 0
                                         && (rawData.Length / blockDef.RecordSize) <= 2000)
                                {
                                    // Reached with an attribute layout when the length is a
                                    // multiple of the unwidened record but not of the wire record.
                                    int recCount = rawData.Length / blockDef.RecordSize;
                                    var records = new List<byte[]>(recCount);
                                    for (int i = 0; i < recCount; i++)
                                    {
                                        byte[] rec = new byte[blockDef.RecordSize];
                                        Array.Copy(rawData, i * blockDef.RecordSize, rec, 0, blockDef.RecordSize);
                                        records.Add(rec);
                                    }
                                    _outRecords[blockName] = records;
                                }
                                else
                                {
                                    // GetBlockCount then reports 1, and fields are read from the
                                    // start of the whole payload.
                                    _outRecords[blockName] = new List<byte[]> { rawData };
                                }
                            }
                        }
                        else
                        {
                            // When the length does not fit the single-record window, the data is
                            // stored unstripped.
                            rawData = StripAttrSeparators(rawData, blockDef);
                            _outRecords[blockName] = new List<byte[]> { rawData };
                        }
                    }
                    // The block counts as received even when its payload is empty.
                    _receivedBlocks.Add(blockName);
                }

                // The response is complete when the layout's last output block arrives or when
                // every output block has been received.
                string lastName = _layout.LastOutputBlock?.Name ?? "";
                if (!string.IsNullOrEmpty(blockName) && blockName == lastName)
                {
                    isLastBlock = true;
                }
                else 
                {
                    bool allDone = true;
                    foreach (var b in _layout.OutputBlocks)
                    {
                        if (!_receivedBlocks.Contains(b.Name)) { allDone = false; break; }
                    }
                    if (allDone) isLastBlock = true;
                }

                if (isLastBlock)
                {
                    // Continuation state changes only on the final block.
                    IsNext = (pkt.szContinue ?? "").Trim() == "1";
                    _continueKey = IsNext ? (pkt.szContinueKey ?? "").Trim() : "";
                }
            }

            // The request is unregistered and parked first, and ReceiveData is raised after both
            // locks are released.
            if (isLastBlock)
            {
                lock (_activeRequests)
                {
                    _activeRequests.Remove(pkt.nRequestID);
                    ParkCompletedRequest(pkt.nRequestID, this);
                }
                ReceiveData?.Invoke(trCode);
            }
        }

        /// <summary>
        /// Parses output blocks in layout order from one payload, where each field is followed by
        /// sepSize bytes and each occurs block starts with a 5-character count. An empty payload
        /// marks every block received without storing records. Example: an occurs block with fields
        /// of 4 and 6 bytes and attributes has a recordWire of 12, so "    3" followed by 36 bytes
        /// gives three 10-byte records.
        /// </summary>
        private void HandleNonBlockData(RECV_PACKET pkt, byte[] rawData)
        {
            string trCode = (pkt.szTrCode ?? "").Trim();
            int sepSize = _layout.HasAttr ? 1 : 0;
            int readPos = 0;

            DebugLog?.Invoke($"[NonBlock] TR={trCode} len={rawData?.Length ?? 0}");

            lock (_stateSync)
            {
                if (rawData == null || rawData.Length == 0)
                {
                    foreach (var blockDef in _layout.OutputBlocks)
                        _receivedBlocks.Add(blockDef.Name);
                }
                else
                {
                    foreach (var blockDef in _layout.OutputBlocks)
                    {
                        // Blocks past the end of the data are marked received with no records.
                        if (readPos >= rawData.Length)
                        {
                            _receivedBlocks.Add(blockDef.Name);
                            continue;
                        }

                        if (blockDef.IsOccurs)
                        {
                            int recordWire = 0;
                            foreach (var f in blockDef.Fields) recordWire += f.ByteSize + sepSize;

                            int remaining = rawData.Length - readPos;
                            int occurCount = 0;
                            // When fewer than 5 bytes remain, or the count does not parse,
                            // occurCount stays 0.
                            if (remaining >= 5)
                            {
                                int.TryParse(System.Text.Encoding.Default.GetString(rawData, readPos, 5).Trim(), out occurCount);
                                readPos += 5;
                            }

                            DebugLog?.Invoke($"[NonBlock] occurs block={blockDef.Name} count={occurCount} recWire={recordWire}");

                            var records = new List<byte[]>(occurCount);
                            for (int i = 0; i < occurCount; i++)
                            {
                                // Stops early when a whole wire record no longer fits, so fewer
                                // records than the count may be stored.
                                if (rawData.Length - readPos < recordWire) break;

                                var rec = new byte[blockDef.RecordSize];
                                int rp = readPos, wp = 0;

                                foreach (var field in blockDef.Fields)
                                {
                                    int avail = rawData.Length - rp;
                                    if (avail <= 0) break;
                                    int copyLen = Math.Min(field.ByteSize, avail);
                                    Array.Copy(rawData, rp, rec, wp, copyLen);
                                    rp += field.ByteSize + sepSize;
                                    wp += field.ByteSize;
                                }
                                records.Add(rec);
                                readPos += recordWire;
                            }
                            _outRecords[blockDef.Name] = records;
                            _receivedBlocks.Add(blockDef.Name);
                        }
                        else
                        {
                            int recordWire = 0;
                            foreach (var f in blockDef.Fields) recordWire += f.ByteSize + sepSize;

                            var rec = new byte[blockDef.RecordSize];
                            int rp = readPos, wp = 0;

                            foreach (var field in blockDef.Fields)
                            {
                                // When the payload is short, the rest of the record stays
                                // zero-filled, and GetFieldData trims those bytes as trailing
                                // NULs.
                                int avail = rawData.Length - rp;
                                if (avail <= 0) break;
                                int copyLen = Math.Min(field.ByteSize, avail);
                                Array.Copy(rawData, rp, rec, wp, copyLen);
                                rp += field.ByteSize + sepSize;
                                wp += field.ByteSize;
                            }

                            _outRecords[blockDef.Name] = new List<byte[]> { rec };
                            _receivedBlocks.Add(blockDef.Name);
                            readPos += recordWire;
                            // Clamped so that each later block takes the branch that marks it
                            // received without data.
                            if (readPos > rawData.Length) readPos = rawData.Length;
                        }
                    }
                }

                // The whole response is one packet, so continuation is always updated here.
                IsNext = (pkt.szContinue ?? "").Trim() == "1";
                _continueKey = IsNext ? (pkt.szContinueKey ?? "").Trim() : "";
            }

            lock (_activeRequests)
            {
                _activeRequests.Remove(pkt.nRequestID);
                ParkCompletedRequest(pkt.nRequestID, this);
            }

            ReceiveData?.Invoke(trCode);
        }

        /// <summary>
        /// The value is trimmed first. "char" fields are left-aligned, space-padded and silently
        /// truncated. "long" fields are right-aligned and zero-padded, and they throw when the text
        /// is wider than the field. Other types get "." and DecDigits zeros appended when there is
        /// no point, then are right-aligned. Example: "42" in a 5-byte long gives "00042", and "12"
        /// with DecDigits 2 in 8 bytes gives "00012.00".
        /// </summary>
        private static void WriteField(byte[] buf, int offset, ResFieldDef field, string value)
        {
            int size = field.ByteSize;
            string val = value.Trim();

            if (field.Type == "char")
            {
                for (int i = 0; i < size; i++) buf[offset + i] = (byte)' ';
                byte[] src = System.Text.Encoding.Default.GetBytes(val);
                int copyLen = Math.Min(src.Length, size);
                Array.Copy(src, 0, buf, offset, copyLen);
            }
            else if (field.Type == "long")
            {
                for (int i = 0; i < size; i++) buf[offset + i] = (byte)'0';
                byte[] src = System.Text.Encoding.Default.GetBytes(val);
                if (src.Length > size)
                    throw new InvalidOperationException(
                        string.Format("[WriteField] 수치 필드 '{0}' 값('{1}') 길이 {2} > 필드폭 {3} — 자릿수 잘림 방지 위해 송신 중단",
                                field.Name, val, src.Length, size));
                int copyLen = src.Length;
                if (copyLen > 0)
                    Array.Copy(src, 0, buf, offset + (size - copyLen), copyLen);
            }
            else
            {
                for (int i = 0; i < size; i++) buf[offset + i] = (byte)'0';

                string formatted = val;
                if (field.DecDigits > 0 && !val.Contains("."))
                    formatted = val + "." + new string('0', field.DecDigits);

                byte[] src = System.Text.Encoding.Default.GetBytes(formatted);
                if (src.Length > size)
                    throw new InvalidOperationException(
                        string.Format("[WriteField] 실수 필드 '{0}' 값('{1}') 길이 {2} > 필드폭 {3} — 자릿수 잘림 방지 위해 송신 중단",
                                field.Name, formatted, src.Length, size));
                int copyLen = src.Length;
                if (copyLen > 0)
                    Array.Copy(src, 0, buf, offset + (size - copyLen), copyLen);
            }
        }
    }
    
    /// <summary>
    /// Reads text fields by start and length with Encoding.Default and trims them. Numbers that
    /// fail to parse become 0, and a range outside the array makes GetString throw.
    /// </summary>
    public static class RealDataHelper
    {
        public static string Rs(byte[] d, int s, int l) => System.Text.Encoding.Default.GetString(d, s, l).Trim();
        public static long Rl(byte[] d, int s, int l) { long.TryParse(Rs(d, s, l), out long r); return r; }
        /// <summary>
        /// Divides by 10^dec only when the text has no decimal point: "12345" with dec 2 gives
        /// 123.45, while "123.45" stays as it is.
        /// </summary>
        public static double Rd(byte[] d, int s, int l, int dec = 0) { var s2 = Rs(d, s, l); double.TryParse(s2, out double r); if (dec > 0 && !s2.Contains(".")) r /= Math.Pow(10, dec); return r; }
        public static int Ri(byte[] d, int s, int l) { int.TryParse(Rs(d, s, l), out int r); return r; }
    }
}
