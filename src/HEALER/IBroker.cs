/*
 * Describes what a broker connection must offer: login, account and master lookups, chart queries,
 * real-time quote subscriptions, balance queries and order sending. Request methods return
 * nothing, so callers get results by subscribing to the paired events, such as RequestCash with
 * CashReceived or SendOrder with OrderReported.
 */
using System;
using System.Collections.Generic;

namespace HEALER
{
    public interface IBroker
    {
        int BrokerId { get; }
        string BrokerName { get; }
        bool IsConnected { get; }
        string ServerModeText { get; }
        bool SupportsNxt { get; }

        /// <summary>
        /// Login returns a string, while the connection outcome is also raised as a bool through
        /// Logined.
        /// </summary>
        string Login(bool isReal, string id, string pw, string certPw);
        void Logout();
        event Action<bool> Logined;

        List<string> GetAccountList();
        void RequestJmMaster();

        void RequestDailyChart(string shcode, 차트주기 joogi, int cnt, bool isNext, ChartCursor cursor);
        void RequestMinuteChart(string shcode, int minuteUnit, bool isToday, DateTime date, int cnt, bool isNext, ChartCursor cursor);
        event Action<ChartItems> DailyChartReceived;
        event Action<ChartItems> MinuteChartReceived;

        void SubscribeReal(string shcode);
        void UnsubscribeReal(string shcode);

        event Action<RealChegyul> ChegyulReceived;
        event Action<RealHoga> HogaReceived;

        void RequestCash();
        void RequestHave();
        void RequestNone();
        event Action<bool, string> CashReceived;
        event Action<bool, string> HaveReceived;
        event Action<bool, string> NoneReceived;

        void SendOrder(ORDER ord);
        event Action<OrderReport> OrderReported;
    }
}
