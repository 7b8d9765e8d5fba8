using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace HEALER
{
    /// <summary>
    /// Client for a length-prefixed JSON protocol over one TCP connection. One receive thread
    /// routes NOTIFY pushes to OnNotify and every other packet to responseQueue, and requests are
    /// handled one at a time.
    /// </summary>
    public class HealerClient
    {
        private TcpClient tcp;
        private NetworkStream stream;
        private JavaScriptSerializer json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        // sendLock:       TCP 스트림 쓰기 직렬화 (Send* 메서드)
        // requestLock:    Request-Response 쌍 원자성 보장 (SendRequest/RequestBinary)
        // disconnectLock: Disconnect() 시 stream/tcp 정리 직렬화
        private readonly object sendLock = new object();
        private readonly object requestLock = new object();
        private readonly object disconnectLock = new object();
        private Thread receiveThread;

        // 수신 스레드가 읽어서 요청 스레드에 전달하는 큐
        // 수신 스레드: 모든 패킷을 읽어서 NOTIFY는 콜백, 나머지는 큐에 넣음
        private BlockingCollection<object> responseQueue = new BlockingCollection<object>();
        private volatile bool running;
        /// <summary>
        /// Written only under sendLock. When true, the receive thread reads the next packet as a
        /// binary packet with a 5-byte header instead of a length-prefixed JSON message.
        /// </summary>
        private volatile bool waitingBinary; // RequestBinary 대기 중 플래그
        private int binaryRecordSize; // RequestBinary에서 설정 — ReadBinaryPacket에서 사용

        private const int DAY_REC_SIZE = 38;
        /// <summary>
        /// 200 * 1024 * 1024 = 209,715,200 bytes, the largest binary body accepted.
        /// </summary>
        private const int MaxBinaryBytes = 200 * 1024 * 1024;

        // Reboot 대기 상태: 이 기간에는 Healer 통신 차단
        // SendRequest  → 읽기 명령은 null 반환
        //              → 쓰기 명령(SAVE / DELETE / UPDATE)은 큐잉 후 FlushRebootQueue()에서 전송
        public volatile bool IsRebooting = false;

        // Reboot 대기 중 큐잉된 쓰기 명령
        private readonly ConcurrentQueue<(string cmd, Dictionary<string,object> param)> _rebootQueue
            = new ConcurrentQueue<(string, Dictionary<string,object>)>();

        /// <summary>
        /// Matched case-insensitively. Only these commands are queued during reboot; every other
        /// command returns null.
        /// </summary>
        private static readonly HashSet<string> _writeCmds = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "SAVE_LINE","SAVE_BOOKMARK","SAVE_BOOKMARK_PARENT","SAVE_BOOKMARK_CHILD",
            "DELETE_BOOKMARK_PARENT","DELETE_BOOKMARK_CHILD","UPDATE_BOOKMARK_PARENT","UPDATE_BOOKMARK_CHILD",
            "SAVE_JMINFOR","UPDATE_JMINFOR","DELETE_JMINFOR",
            "SAVE_REASON","UPDATE_REASON","DELETE_REASON",
            "SAVE_THEMA","UPDATE_THEMA","DELETE_THEMA",
            "SAVE_THEMAJM","UPDATE_THEMAJM","DELETE_THEMAJM",
            "SAVE_SCENARIO","UPDATE_SCENARIO","DELETE_SCENARIO","SAVE_FM","UPDATE_FM","DELETE_FM",
            "SAVE_JM"
        };

        public bool IsConnected
        {
            get
            {
                // Reads the field once because Disconnect can set tcp to null between the null
                // check and the Connected read.
                var current = tcp;
                return current != null && current.Connected && running;
            }
        }
        public int Useridint { get; private set; }
        public int Groupid { get; private set; }
        public event Action<HealerResponse> OnNotify;
        public event Action<string> OnDisconnected;

        // ============ 연결 ============

        public bool Connect(string ip, int port, int timeoutMs = 5000)
        {
            TcpClient newTcp = null;
            try
            {
                newTcp = new TcpClient();
                var result = newTcp.BeginConnect(ip, port, null, null);
                // On timeout the socket is closed to abandon the pending connect, and the method
                // returns false instead of throwing.
                if (!result.AsyncWaitHandle.WaitOne(timeoutMs))
                {
                    try { newTcp.Close(); } catch { }
                    return false;
                }
                try { newTcp.EndConnect(result); }
                catch { try { newTcp.Close(); } catch { } return false; }

                // TCP Keep-Alive: 30초 idle 후 5초 간격으로 상태 확인
                newTcp.Client.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket,
                    System.Net.Sockets.SocketOptionName.KeepAlive, true);
                SetKeepAliveValues(newTcp.Client, 30000, 5000);

                var newStream = newTcp.GetStream();
                // Applies to the synchronous fallback reads in SendRequest and RequestBinary until
                // StartReceiveThread makes it infinite. A timeout throws, and those methods then
                // return null.
                newStream.ReadTimeout = 30000; // 직접 Read 시 30초 대기

                // Fields are replaced only after the connect fully succeeds, so a failed attempt
                // never leaves a half-set tcp or stream.
                tcp = newTcp;
                stream = newStream;
                running = true;
                return true;
            }
            catch (Exception ex)
            {
                MyLog.WriteNetLog($"[HealerClient.Connect] 연결 실패: {ex.Message}");
                try { newTcp?.Close(); } catch { }
                return false;
            }
        }

        /// <summary>
        /// 연결 시 설정한 타임아웃을 제거하고 수신 스레드 시작
        /// </summary>
        public void StartReceiveThread()
        {
            if (receiveThread != null && receiveThread.IsAlive)
                return; // 이미 실행 중이면 stream.ReadTimeout 설정도 건드리지 않음

            // The receive thread can block in ReadFull for the rest of a partly arrived packet.
            // With the 30-second timeout from Connect, that Read would throw and end the loop.
            if (stream != null) stream.ReadTimeout = Timeout.Infinite;

            receiveThread = new Thread(ReceiveLoop) { IsBackground = true, Name = "HealerReceive" };
            receiveThread.Start();
        }

        /// <summary>
        /// 연결 끊기 — Connect 없이 호출 시에도 안전하게 처리
        /// </summary>
        public void Disconnect()
        {
            // Cleared before the stream is closed, so the exception the receive thread then gets
            // from its Read is treated as a normal shutdown and OnDisconnected is not raised.
            running = false;

            lock (disconnectLock)
            {
                try { stream?.Close(); } catch { }
                try { tcp?.Close(); } catch { }
                tcp = null;
                stream = null;
            }

            // 응답 대기 중인 요청 스레드를 null 센티널로 깨운다
            responseQueue.TryAdd(null);
        }

        // ============ 수신 스레드 ============

        /// <summary>
        /// 수신 스레드: TCP에서 패킷을 읽어 NOTIFY는 OnNotify 콜백, 나머지는 responseQueue에 넣는다.
        /// 요청 스레드는 responseQueue.TryTake로 대기하며 request-response 쌍을 수신한다.
        /// </summary>
        private void ReceiveLoop()
        {
            try
            {
                while (running && tcp != null && tcp.Connected)
                {
                    // 읽을 바이트가 없어도 읽기 가능(Poll)이면 서버가 연결을 닫은 것: 아래 Read 가 0 을 받아 끊김을 알린다
                    if (tcp.Available == 0 && !tcp.Client.Poll(0, SelectMode.SelectRead))
                    {
                        // Idle polling, so a reply can wait up to 50 ms before it is read.
                        Thread.Sleep(50);
                        continue;
                    }

                    // waitingBinary는 sendLock 안에서만 설정된다.
                    // sendLock을 획득한 뒤 읽어 요청 스레드가 설정한 모드를 따른다.
                    bool binaryMode;
                    // The request thread sets waitingBinary and sends its bytes inside sendLock.
                    // Reading the flag under the same lock ties the mode to a request already on
                    // the wire. A continue here also releases the lock.
                    lock (sendLock)
                    {
                        // sendLock 획득 직후 Available 재확인
                        if (tcp == null || !tcp.Connected || (tcp.Available == 0 && !tcp.Client.Poll(0, SelectMode.SelectRead)))
                            continue;
                        binaryMode = waitingBinary;
                    }

                    if (binaryMode)
                    {
                        var bResult = ReadBinaryPacket();
                        // A null result from a rejected or short binary packet is queued as it is,
                        // so the waiting RequestBinary sees the disconnect sentinel and returns
                        // null. The queue is unbounded, so the 5000 ms timeout never makes this
                        // add wait.
                        responseQueue.TryAdd(bResult, 5000);
                    }
                    else
                    {
                        var msg = ReadMessage();
                        if (msg == null)
                        {
                            // 정상 Disconnect()로 running=false인 경우는 무시
                            if (!running) break;

                            MyLog.WriteNetLog("[수신스레드종료] 수신 스트림 종료 감지 (msg=null)");
                            // running=false로 만들어 이후 요청이 대기하지 않도록 한다
                            running = false;
                            // 요청 스레드에 끊김 알림 (null 센티널 삽입)
                            responseQueue.TryAdd(null);
                            OnDisconnected?.Invoke("힐러서버 연결이 끊어졌습니다.\n(서버측 연결 종료)");
                            break;
                        }

                        // A message that is not valid JSON throws here. The loop then leaves
                        // through the outer catch and reports a disconnect while running is still
                        // true.
                        var packet = json.Deserialize<HealerResponse>(msg);
                        if (packet == null) continue;

                        if (packet.result == "NOTIFY")
                        {
                            // 서버 푸시 — 수신 스레드에서 즉시 콜백
                            try
                            {
                                // Runs on the receive thread, so a slow handler delays every
                                // queued reply and can push waiting requests past their 10-second
                                // budget.
                                OnNotify?.Invoke(packet);
                            }
                            catch (Exception)
                            {
                                // 콜백 예외가 나도 수신 루프는 유지
                            }
                        }
                        else
                        {
                            // request-response 쌍 — 요청 스레드에 전달 (최대 5초 대기)
                            responseQueue.TryAdd(packet, 5000);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // running=false: 정상 Disconnect()로 스트림이 닫힌 경우 — 무시
                if (running)
                {
                    MyLog.WriteNetLog("[수신스레드종료] " + ex.Message + "\n" + ex.StackTrace);
                    running = false;
                    OnDisconnected?.Invoke("힐러서버 연결이 끊어졌습니다.\n" + ex.Message);
                }
            }
        }

        // ============ 로그인 ============

        public bool Login(string loginId, int brokerNo)
        {
            var resp = SendRequest("LOGIN", new Dictionary<string, object>
            {
                { "loginId", loginId },
                { "brokerNo", brokerNo }
            });

            if (resp == null)
            {
                MyLog.WriteNetLog("[HealerClient.Login] 응답 null loginId=" + loginId);
                return false;
            }

            if (resp.result != "OK")
            {
                MyLog.WriteNetLog("[HealerClient.Login] 실패: " + resp.msg + " loginId=" + loginId);
                return false;
            }

            // 로그인 성공 — 서버가 반환한 정보 저장
            if (resp.data != null)
            {
                var dict = resp.data as Dictionary<string, object>;
                if (dict != null)
                {
                    // Convert.ToInt32 accepts whichever numeric type the serializer produced for
                    // the value.
                    if (dict.TryGetValue("useridint", out var uii) && uii != null)
                        Useridint = Convert.ToInt32(uii);
                    if (dict.TryGetValue("groupid", out var gid) && gid != null)
                        Groupid = Convert.ToInt32(gid);
                }
            }

            return true;
        }

        // ============ 요청-응답 (requestLock 으로 원자성 보장) ============

        /// <summary>
        /// 수신 스레드가 실행 중인지 — 아니면 요청 스레드가 직접 동기 Read 한다
        /// </summary>
        private bool IsReceiveThreadRunning
        {
            get { return receiveThread != null && receiveThread.IsAlive; }
        }

        // Reboot 대기 중 큐잉된 쓰기 명령 전송
        public void FlushRebootQueue()
        {
            int flushCnt = 0;
            // The item is only peeked here and is dequeued after a non-null reply. A failed
            // command therefore stays at the head, and the next flush resends the commands in
            // their original order.
            while (_rebootQueue.TryPeek(out var item))
            {
                try { if (SendRequest(item.cmd, item.param) == null) break; _rebootQueue.TryDequeue(out _); flushCnt++; }
                catch (Exception) { break; }
            }
            if (flushCnt > 0)
                Console.WriteLine($"[FlushRebootQueue] {flushCnt}건 전송 완료");
        }

        public HealerResponse SendRequest(string cmd, Dictionary<string, object> param = null)
        {
            // Reboot 대기 중: 읽기 명령은 null 반환,
            //               쓰기 명령은 큐잉 후 FlushRebootQueue()가 전송
            if (IsRebooting)
            {
                // A queued write gets a synthetic OK with null data, which callers cannot tell
                // from a real server reply. Read commands return null, just as when disconnected.
                if (_writeCmds.Contains(cmd))
                {
                    _rebootQueue.Enqueue((cmd, param));
                    return new HealerResponse { cmd = cmd, result = "OK" };
                }
                return null;
            }

            // 여러 스레드가 동시에 호출할 수 있으므로 원자성 보장 필수
            try
            {
                // requestLock is held from the send until the reply arrives, so only one
                // SendRequest or RequestBinary is in flight. That is what lets the next non-NOTIFY
                // packet on the queue be taken as this request's reply.
                lock (requestLock) // ← 잠금 범위를 전송~응답수신까지 확장
                {
                    HealerRequest req;
                    string json_body;

                    // 이전 요청의 남은 응답이 섞이지 않도록 보내기 직전에 responseQueue를 비운다.
                    lock (sendLock)
                    {
                        object discard;
                        // Drops leftovers, such as a reply that arrived after an earlier request
                        // timed out, so they are not matched to this command.
                        while (responseQueue.TryTake(out discard, 0)) { }

                        req = new HealerRequest { cmd = cmd, p = param ?? new Dictionary<string, object>() };
                        json_body = json.Serialize(req);
                        waitingBinary = false;
                        SendBytes(json_body);

                        // With no receive thread, the reply is read here while sendLock is still
                        // held. This relies on the 30-second ReadTimeout set in Connect.
                        if (!IsReceiveThreadRunning)
                        {
                            // 수신 스레드 없음: 동기 Read 로 폴백 (락 풀리기 전에 처리)
                            var msg = ReadMessage();
                            if (msg == null) return null;
                            try
                            {
                                return json.Deserialize<HealerResponse>(msg);
                            }
                            catch (Exception) { return null; }
                        }
                    }

                    // 수신 스레드 실행 중: 응답 대기 — 다른 명령의 응답은 버리고 계속 대기
                    var contextStopwatch = Stopwatch.StartNew();
                    const int SEND_WAIT_MS = 10000; // 총 대기 시간 10초
                    while (true)
                    {
                        // One 10-second budget covers every retry. If stale packets have used 4000
                        // ms, the next wait is 6000 ms.
                        int remaining = SEND_WAIT_MS - (int)contextStopwatch.ElapsedMilliseconds;
                        if (remaining <= 0) break;
                        object item;
                        if (!responseQueue.TryTake(out item, remaining)) break;
                        if (item == null) return null; // 연결 끊김 신호

                        var resp = item as HealerResponse;
                        if (resp != null)
                        {
                            // cmd가 비어있는 응답도 허용
                            if (string.IsNullOrEmpty(resp.cmd) || resp.cmd == cmd) return resp;
                        }
                        // STALE 패킷 폐기 (로깅 후 재루프)
                        MyLog.WriteNetLog("[SendRequest] " + cmd + " stale 응답 폐기: " + (resp != null ? resp.cmd : item.GetType().Name));
                    }

                    MyLog.WriteNetLog("[SendRequest] " + cmd + " 타임아웃(10초)");
                    return null;
                }
            }
            catch (Exception ex)
            {
                MyLog.WriteNetLog("[SendRequest] " + cmd + " 에러: " + ex.Message + "\n" + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// 응답을 기대하지 않는 단방향 커맨드용.
        /// sendLock만 획득하므로 requestLock을 기다리지 않고 즉시 전송된다.
        /// </summary>
        public void SendFireAndForget(string cmd, Dictionary<string, object> param = null)
        {
            // This check is made outside any lock. If the connection closes after it, SendBytes
            // throws and the catch below swallows it.
            if (tcp == null || !tcp.Connected) return; // 예외 없이 조용히 스킵
            try
            {
                lock (sendLock)
                {
                    var req = new HealerRequest { cmd = cmd, p = param ?? new Dictionary<string, object>() };
                    SendBytes(json.Serialize(req));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 응답을 List로 반환 — data가 null이면 빈 리스트
        /// </summary>
        public List<T> RequestList<T>(string cmd, Dictionary<string, object> param = null)
        {
            var resp = SendRequest(cmd, param);
            // A null reply, an ERROR result and null data all yield an empty list. Callers can
            // tell failure from an empty result only through the log.
            if (resp == null || resp.result != "OK" || resp.data == null)
            {
                // ERROR 응답이면 서버가 요청을 거부한 것 — 로그로 확인 가능하게
                if (resp != null && resp.result != "OK")
                    MyLog.WriteNetLog("[RequestList] " + cmd + " 서버 ERROR 응답: " + resp.msg);
                else if (resp != null)
                    MyLog.WriteNetLog("[RequestList] " + cmd + " 응답 OK인데 data=null — 빈 리스트 처리");
                return new List<T>();
            }

            // data가 ArrayList면 각 항목을 T로 변환
            var arr = resp.data as ArrayList;
            if (arr != null)
            {
                var result = new List<T>(arr.Count);
                foreach (var item in arr)
                {
                    // JavaScriptSerializer returns JSON objects as Dictionary<string, object>.
                    // Those are serialized again and deserialized into T, with keys matched to T's
                    // property names.
                    if (item is T typed)
                    {
                        result.Add(typed);
                        continue;
                    }
                    // Dictionary → 원하는 타입으로 재직렬화
                    var itemJson = json.Serialize(item);
                    result.Add(json.Deserialize<T>(itemJson));
                }
                return result;
            }

            // 단일 JSON 파싱 시도
            var dataJson = json.Serialize(resp.data);
            // Reached when data is not an ArrayList. A null deserialization result becomes an
            // empty list.
            return json.Deserialize<List<T>>(dataJson) ?? new List<T>();
        }

        /// <summary>
        /// 바이너리 응답 요청 (일차트 데이터 등)<br/>
        /// 연결이 끊겨 있으면 예외 없이 null 반환
        /// </summary>
        public BinaryResult RequestBinary(string cmd, Dictionary<string, object> param, int recordSize)
        {
            if (tcp == null || !tcp.Connected) return null;

            try
            {
                lock (requestLock) // ← 잠금 범위를 전송~응답수신까지 확장
                {
                    HealerRequest req;
                    string json_body;

                    lock (sendLock)
                    {
                        object discard;
                        while (responseQueue.TryTake(out discard, 0)) { }

                        // Set inside sendLock before waitingBinary and the send, so the receive
                        // thread's ReadBinaryPacket checks the length against this request's
                        // record size.
                        binaryRecordSize = recordSize;
                        req = new HealerRequest { cmd = cmd, p = param ?? new Dictionary<string, object>() };
                        json_body = json.Serialize(req);
                        waitingBinary = true;
                        SendBytes(json_body);

                        if (!IsReceiveThreadRunning)
                        {
                            // 수신 스레드 없음: 직접 동기 Read
                            waitingBinary = false;
                            return ReadBinaryPacket();
                        }
                    }

                    // 수신 스레드 실행 중: waitingBinary=true로 수신 스레드 ReadBinaryPacket 위임 (단일 Read 보장)
                    var contextStopwatch = Stopwatch.StartNew();
                    const int BIN_WAIT_MS = 10000; // 총 대기 시간 10초
                    while (true)
                    {
                        int remaining = BIN_WAIT_MS - (int)contextStopwatch.ElapsedMilliseconds;
                        if (remaining <= 0) break;
                        object item;
                        if (!responseQueue.TryTake(out item, remaining)) break;
                        if (item == null)
                        {
                            waitingBinary = false;
                            return null;
                        }

                        var binResult = item as BinaryResult;
                        if (binResult != null)
                        {
                            waitingBinary = false;
                            return binResult;
                        }

                        // STALE 패킷 폐기 (로깅 후 재루프)
                        var staleResp = item as HealerResponse;
                        MyLog.WriteNetLog("[RequestBinary] " + cmd + " stale 응답 폐기: " + (staleResp != null ? staleResp.cmd : item.GetType().Name));
                    }

                    // If this stayed set, the receive thread would read the next JSON reply as a
                    // binary header.
                    waitingBinary = false; // 타임아웃이면 바이너리 대기 해제
                    MyLog.WriteNetLog("[RequestBinary] " + cmd + " 타임아웃");
                    return null;
                }
            }
            catch (Exception ex)
            {
                waitingBinary = false;
                MyLog.WriteNetLog("[RequestBinary] " + cmd + " 에러: " + ex.Message + "\n" + ex.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// GET_DAY 전용 헬퍼 — 종목별 일차트 레코드(38바이트)
        /// </summary>
        public List<BongDay> RequestDayList(string shcode, int cnt)
        {
            var br = RequestBinary("GET_DAY",
                new Dictionary<string, object> { { "shcode", shcode }, { "cnt", cnt } },
                DAY_REC_SIZE);
            return ParseDayBody(br);
        }

        /// <summary>
        /// GET_DAY_ALL 전용 헬퍼 — 전 종목 일차트 레코드
        /// result = Dictionary&lt;string, List&lt;BongDay&gt;&gt; (shcode → 레코드 목록)
        /// </summary>
        public Dictionary<string, List<BongDay>> RequestDayListAll()
        {
            var br = RequestBinary("GET_DAY_ALL",
                new Dictionary<string, object>(),
                DAY_REC_SIZE);

            var result = new Dictionary<string, List<BongDay>>();
            if (br == null || br.Body == null) return result;

            // Integer division drops trailing bytes shorter than one 38-byte record.
            // ReadBinaryPacket has already rejected bodies that are not whole multiples.
            int total = br.Body.Length / DAY_REC_SIZE;
            for (int i = 0; i < total; i++)
            {
                int off = i * DAY_REC_SIZE;
                string shcode;
                var rec = ParseDayRecord(br.Body, off, out shcode);
                // Records are grouped by shcode in packet order, so each list keeps the server's
                // record order.
                if (!result.ContainsKey(shcode))
                    result[shcode] = new List<BongDay>();
                result[shcode].Add(rec);
            }
            return result;
        }

        private List<BongDay> ParseDayBody(BinaryResult br)
        {
            var list = new List<BongDay>();
            if (br == null || br.Body == null) return list;

            int total = br.Body.Length / DAY_REC_SIZE;
            for (int i = 0; i < total; i++)
            {
                string shcode;   // 요청한 종목과 동일하므로 무시
                list.Add(ParseDayRecord(br.Body, i * DAY_REC_SIZE, out shcode));
            }
            return list;
        }

        /// <summary>
        /// DAY 38바이트 레코드 파싱 — ParseDayBody와 RequestDayListAll이 공용<br/>
        /// 레코드 레이아웃(38바이트, 모두 LITTLE_ENDIAN):<br/>
        /// [0..8) time(long ticks), [8..14) shcode(6자),
        /// [14..18) C, [18..22) H, [22..26) L(int 정수 단위),
        /// [26..30) V(int), [30..38) aprice(long)
        /// </summary>
        private BongDay ParseDayRecord(byte[] body, int off, out string shcode)
        {
            // Ticks outside DateTime's range make the constructor throw. The exception propagates
            // to the caller of RequestDayList or RequestDayListAll.
            long timeVal = BitConverter.ToInt64(body, off);
            DateTime t = new DateTime(timeVal);
            // Record i starts at i * 38. For i = 2, the time is bytes 76..83 and the code is bytes
            // 84..89. Trailing NULs and spaces are trimmed.
            shcode = Encoding.UTF8.GetString(body, off + 8, 6).TrimEnd('\0', ' ');
            int c      = BitConverter.ToInt32(body, off + 14);
            int h      = BitConverter.ToInt32(body, off + 18);
            int l      = BitConverter.ToInt32(body, off + 22);
            int v      = BitConverter.ToInt32 (body, off + 26);
            long aprice= BitConverter.ToInt64(body, off + 30);
            // The record carries no open price, so 0.0 is passed in its place.
            return new BongDay(t, 0.0, h, l, c, v, 0.0, aprice, 0, 0.0, 0.0, "");   // 레코드에 시가 없음
        }

        /// <summary>
        /// 바이너리 패킷 1개를 읽는다.
        /// </summary>
        private BinaryResult ReadBinaryPacket()
        {
            try
            {
                // header 5바이트: Cmd(1) + BodyLen(4)
                byte[] header = new byte[5];
                // For a 3800-byte body with cmd byte 1, the header is 01 D8 0E 00 00, with the
                // length in little-endian order.
                if (ReadFull(header, 0, 5) < 5) return null;

                byte cmd = header[0];
                int bodyLen = BitConverter.ToInt32(header, 1);

                // 방어: 음수/비정상 큰 bodyLen
                if (bodyLen < 0 || bodyLen > MaxBinaryBytes)
                {
                    MyLog.WriteNetLog($"[ReadBinaryPacket] 비정상 bodyLen={bodyLen} cmd={cmd} → 패킷 거부");
                    return null; // caller가 대응
                }
                // 레코드 사이즈 정렬 검사 — bodyLen이 RecordSize의 정수배가 아니면 거부
                if (binaryRecordSize > 0 && bodyLen % binaryRecordSize != 0)
                {
                    MyLog.WriteNetLog($"[ReadBinaryPacket] bodyLen={bodyLen}이 recordSize={binaryRecordSize} 배수 아님 → 패킷 거부");
                    return null;
                }

                // An empty body leaves Body null, which the day parsers treat as no records.
                byte[] body = null;
                if (bodyLen > 0)
                {
                    body = new byte[bodyLen];
                    if (ReadFull(body, 0, bodyLen) < bodyLen) return null;
                }

                // 레코드 수는 body 길이 / recordSize 로 산출
                int recCount = (bodyLen > 0 && binaryRecordSize > 0) ? bodyLen / binaryRecordSize : 0;
                return new BinaryResult { Cmd = cmd, Body = body, RecordSize = binaryRecordSize, RecordCount = recCount };
            }
            catch (Exception ex)
            {
                MyLog.WriteNetLog("[ReadBinaryPacket] 예외 → 패킷 드롭: " + ex.Message);
                return null;
            }
        }

        // ============ TCP 프로토콜 (Request-Response) ============

        /// <summary>
        /// 패킷 전송만 담당 — 호출 전 반드시 sendLock 보유 상태여야 함.
        /// 길이(4바이트) + 본문을 쓰고 스트림을 Flush한다.
        /// </summary>
        private void SendBytes(string message)
        {
            // The prefix is the UTF-8 byte count in host byte order. On little-endian hosts, a
            // 10-byte body goes out as 0A 00 00 00 followed by the body.
            byte[] body = Encoding.UTF8.GetBytes(message);
            byte[] header = BitConverter.GetBytes(body.Length);
            stream.Write(header, 0, 4);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        private string ReadMessage()
        {
            byte[] header = new byte[4];
            if (ReadFull(header, 0, 4) < 4) return null;
            int len = BitConverter.ToInt32(header, 0);
            // A zero or negative length, or one above 5,000,000 bytes, comes back as null.
            // ReceiveLoop treats that the same as a closed stream and ends the connection.
            if (len <= 0 || len > 5000000) return null; // 5MB Limit for safety

            byte[] body = new byte[len];
            if (ReadFull(body, 0, len) < len) return null;

            return Encoding.UTF8.GetString(body);
        }

        /// <summary>
        /// Returns less than count only when the stream ends. A read timeout or a closed socket
        /// throws instead.
        /// </summary>
        private int ReadFull(byte[] buffer, int offset, int count)
        {
            int totalRead = 0;
            while (totalRead < count)
            {
                int read = stream.Read(buffer, offset + totalRead, count - totalRead);
                if (read == 0) return totalRead; // 연결 끊김
                totalRead += read;
            }
            return totalRead;
        }

        /// <summary>
        /// Packs the three 32-bit fields of the Windows tcp_keepalive structure: the on flag, then
        /// the idle time and the probe interval, both in milliseconds.
        /// </summary>
        private static void SetKeepAliveValues(System.Net.Sockets.Socket socket,
            uint keepAliveTime, uint keepAliveInterval)
        {
            byte[] keepAliveValues = new byte[12];
            BitConverter.GetBytes((uint)1).CopyTo(keepAliveValues, 0);
            BitConverter.GetBytes(keepAliveTime).CopyTo(keepAliveValues, 4);
            BitConverter.GetBytes(keepAliveInterval).CopyTo(keepAliveValues, 8);
            socket.IOControl(System.Net.Sockets.IOControlCode.KeepAliveValues,
                keepAliveValues, null);
        }
    }

    // ============ 바이너리 패킷 ============

    public class BinaryResult
    {
        public byte Cmd { get; set; }
        public byte[] Body { get; set; }
        public int RecordSize { get; set; }
        public int RecordCount { get; set; }
    }
}
