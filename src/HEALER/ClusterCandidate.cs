/*
 * Holds one candidate price level's score, its touch, episode, rejection and violation counts, and
 * the inputs used to score it; it has no behaviour of its own.
 */
namespace HEALER
{
 public sealed class ClusterCandidate
 {
     public double   Score;
     public double   Level;
     public string   Source;
     
     // 상세 정보 (Detail)
     public int      Touches;      // 총 방문 횟수
     public int      Episodes;     // 에피소드 수
     public int      LocalHighTouches;
     public int      ExactTouches;
     public int      CloseTouches;
     public int      Rejections;
     public int      Violations;
     
     // 스코어링 요소
     public double   TrendRatio;
     public double   CloseDistance;
     public int      ClusterSize;
 }
}
