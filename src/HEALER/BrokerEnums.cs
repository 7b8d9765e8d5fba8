/*
 * Shared enums; MDMSGB and 차트주기 set explicit values, while the others count from zero.
 */
namespace HEALER
{
    public enum MDMSGB { 매도 = 1, 매수 = 2 }
    public enum OrderReportType { 접수, 체결, 정정확인, 취소확인, 거부 }
    public enum 거래소 { KRX, NXT }
    public enum 신정취 { 신규주문, 정정주문, 취소주문 }
    public enum 차트주기 { 일 = 2, 주 = 3, 월 = 4 }
}
