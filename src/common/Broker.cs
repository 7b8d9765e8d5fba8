/*
 * Keeps one process-wide IBroker for the session: SetCurrent stores it once, passing the same
 * instance again does nothing, and a different instance throws, so Current stays null until setup
 * and IsSet reports that.
 */
using System;

namespace HEALER
{
    public static class Broker
    {
        public static IBroker Current { get; private set; }
        public static bool IsSet { get { return Current != null; } }

        public static void SetCurrent(IBroker broker)
        {
            if (broker == null)
            {
                throw new ArgumentNullException("broker");
            }
            if (Current != null)
            {
                if (ReferenceEquals(Current, broker))
                {
                    return;
                }
                throw new InvalidOperationException(
                    "Broker.Current는 세션당 1회만 세팅할 수 있습니다. 증권사를 바꾸려면 프로그램을 재시작하세요.");
            }
            Current = broker;
        }
    }
}
