/*
 * Pattern enums; Breakout and Approach alias Break and Below, sharing their values.
 */
namespace HEALER
{
    public enum PatternFamily { 수평, 사선, 지지, 제외 }
    public enum DiagonalResistanceState { Break, Touch, Below, Breakout = Break, Approach = Below }
    public enum PivotKind { High, Low }
}
