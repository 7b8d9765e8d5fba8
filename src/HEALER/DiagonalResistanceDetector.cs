/*
 * Finds a falling resistance line over recent candles and reports where it sits on the last bar.
 * BuildPoints collects swing highs and body tops from the last 180 bars. Find pairs each
 * qualifying early peak with every lower later point, projects the line to the last bar, counts
 * points near it and well above it, then filters and scores each line. The scored lines are
 * ranked, and SelectHumanLine may swap the top one for an alternative. The ranked list is returned
 * alongside the chosen line.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace HEALER
{
public sealed class DiagonalResistancePoint
{
 public int Index{get;set;}
 public DateTime Date{get;set;}
 public decimal Price{get;set;}
}

public sealed class DiagonalResistanceResult
{
 public decimal LineToday{get;set;}
 public DiagonalResistanceState State{get;set;}
 public double Score{get;set;}
 public int Touches{get;set;}
 public int Violations{get;set;}
 public List<DiagonalResistancePoint> Anchors{get;set;}
 /// <summary>
 /// Holds the whole ranked list only on the result Find returns; each per-line result carries an
 /// empty list.
 /// </summary>
 public List<DiagonalResistanceResult> DebugCandidates{get;set;}
}

public static class DiagonalResistanceDetector
{
 /// <summary>
 /// Number of bars before the last candle that are scanned for points and for the highest recent
 /// high.
 /// </summary>
 private const int LOOKBACK=180;

 public static DiagonalResistanceResult Find(IList<CandleData> candles, bool allowTodayEnd=false)
 {
  if(candles==null || candles.Count<40)return null;
  int last=candles.Count-1;
  var points=BuildPoints(candles);
  var results=new List<DiagonalResistanceResult>();

  // Anchors end at least nine bars before the last bar, leaving room for a second point more than
  // five bars later.
  foreach(var anchor in points.Where(p=>p.Index<last-8))
  {
   decimal anchorHigh=candles[anchor.Index].High;
   // The anchor's high must be within 3% of the highest high of the previous 120 bars and at least
   // 5% above any high from 120 to 20 bars back. MaxHigh returns 0 for an empty range, which skips
   // these checks near the start of the series.
   decimal prior120High=MaxHigh(candles,anchor.Index-120,anchor.Index-1);
   if(prior120High>0 && anchorHigh<prior120High*0.97m)continue;

   decimal prior100High=MaxHigh(candles,anchor.Index-120,anchor.Index-20);
   if(prior100High>0 && anchorHigh<prior100High*1.05m)continue;

   // At least one pullback shape must hold. For example, an anchor high of 120 over a prior low of
   // 100 is a 20% rise, which passes the deep test while the last close stays at or above 78.
   decimal prior120Low=MinLow(candles,anchor.Index-120,anchor.Index-1);
   bool deepPullback=prior120Low>0 && anchorHigh>=prior120Low*1.20m && candles[last].Close>=anchorHigh*0.65m;
   bool controlledPullback=candles[last].Close>=anchorHigh*0.88m;
   bool moderatePullback=prior120Low>0 && anchorHigh>=prior120Low*1.16m && candles[last].Close>=anchorHigh*0.75m;
   if(!deepPullback && !controlledPullback && !moderatePullback)continue;
   // When only the moderate shape holds, the line must later pass the stricter breakout or
   // spread-touch test below.
   bool allowHighTouchBeforeBreak=!deepPullback && !controlledPullback;

   var secondCandidates=points.Where(p=>p.Index>anchor.Index+5 && (allowTodayEnd?p.Index<=last:p.Index<last));
   foreach(var second in secondCandidates)
   {
    // The second point must sit at least 0.2% below the anchor, so the line falls.
    if(second.Price>=anchor.Price*0.998m)continue;

    decimal slope=(second.Price-anchor.Price)/(second.Index-anchor.Index);
    if(slope>=0)continue;

    // Anchor 100 at bar 10 and second point 90 at bar 30 give a slope of -0.5. With the last bar
    // at 50, the line today is 80, a 20% descent and 0.625% of the line per bar, so it passes both
    // minimums.
    decimal lineToday=anchor.Price+slope*(last-anchor.Index);
    if(lineToday<=0)continue;

    decimal descentPct=(anchor.Price-lineToday)/anchor.Price*100m;
    if(descentPct<3m)continue;
    if((Math.Abs(slope)/lineToday*100m)<0.09m)continue;

    var priceTouches=new List<DiagonalResistancePoint>();
    int violations=0;
    // Points on the last bar are left out, and the anchor itself lands on the line with zero
    // distance.
    foreach(var t in points.Where(p=>p.Index>=anchor.Index && p.Index<last))
    {
     decimal lineAt=anchor.Price+slope*(t.Index-anchor.Index);
     if(lineAt<=0)continue;
     decimal diff=t.Price/lineAt-1m;

     // A point within 2.5% of the line is a touch and one more than 4% above is a violation.
     // Points between those bands, or further below, count as neither.
     if(Math.Abs(diff)<=0.025m)priceTouches.Add(t);
     else if(diff>0.04m)violations++;
    }

    var today=candles[last];
    // If the last bar reaches 94% of the line without closing above 122% of it, the touch minimum
    // drops from 3 to 2.
    bool closeApproach=today.High>=lineToday*0.94m && today.Close<=lineToday*1.22m;
    int minTouches=closeApproach ? 2 : 3;

    if(priceTouches.Count<minTouches)continue;
    if(violations>2)continue;

    // Touches clustered at nearly one price form a flat band, not a slope. The last five must span
    // at least 2.5% of their top, and the last three at least 1.2%.
    int priceRecentTouches=Math.Min(5,priceTouches.Count);
    decimal priceTouchMax=0m;
    decimal priceTouchMin=decimal.MaxValue;
    for(int i=priceTouches.Count-priceRecentTouches;i<priceTouches.Count;i++)
    {
     if(priceTouches[i].Price>priceTouchMax)priceTouchMax=priceTouches[i].Price;
     if(priceTouches[i].Price<priceTouchMin)priceTouchMin=priceTouches[i].Price;
    }
    if(priceTouchMax>0 && (priceTouchMax-priceTouchMin)/priceTouchMax<0.025m)continue;

    if(priceTouches.Count>=3)
    {
     decimal last3Max=0m;
     decimal last3Min=decimal.MaxValue;
     for(int i=priceTouches.Count-3;i<priceTouches.Count;i++)
     {
      if(priceTouches[i].Price>last3Max)last3Max=priceTouches[i].Price;
      if(priceTouches[i].Price<last3Min)last3Min=priceTouches[i].Price;
     }
     if(last3Max>0 && (last3Max-last3Min)/last3Max<0.012m)continue;
    }

    decimal closeRatio=today.Close/lineToday;
    // Drops lines that the last bar's high stays 6% or more below, or that its close is more than
    // 35% above.
    if(closeRatio>1.35m || today.High<lineToday*0.94m)continue;

    DiagonalResistanceState state=today.Close>lineToday ? DiagonalResistanceState.Breakout :
           today.High>=lineToday ? DiagonalResistanceState.Touch : DiagonalResistanceState.Approach;

    if(allowHighTouchBeforeBreak)
    {
     bool priceAcceptedHighBreakout=state==DiagonalResistanceState.Breakout && violations==0 && priceTouches.Count>=3 &&
       today.Close>=today.High*0.99m;
     bool priceSpreadHighBreakout=false;
     if(state==DiagonalResistanceState.Touch && violations==0)
     {
      int spreadCount=0;
      int prevSpreadIndex=-999;
      // Counts groups of touches separated by more than 20 bars. Touches at bars 10, 25, 50 and 80
      // give three groups, starting at 10, 50 and 80.
      foreach(int idx in priceTouches.Select(t=>t.Index).Distinct().OrderBy(x=>x))
      {
       if(idx-prevSpreadIndex>20)spreadCount++;
       prevSpreadIndex=idx;
      }
      priceSpreadHighBreakout=spreadCount>=3;
     }
     if(!priceAcceptedHighBreakout && !priceSpreadHighBreakout)continue;
    }

    // Touches within 90 bars of the last bar add 3 each, on top of the touch count capped at five.
    int recentTouches=priceTouches.Count(t=>last-t.Index<=90);
    decimal maxBefore=MaxHigh(candles,Math.Max(0,last-LOOKBACK),last-1);
    decimal anchorWindowHigh=MaxHigh(candles,Math.Max(0,anchor.Index-20),Math.Min(last-1,anchor.Index+20));
    // Anchor bonuses: 22 if the anchor is within 6% of the highest high of the 180 bars before
    // today, and 8 if it is within 1.5% of the top of its own 41-bar neighbourhood.
    bool acceptedHighestAnchor=maxBefore>0 && anchor.Price>=maxBefore*0.94m;
    bool majorPrimaryAnchor=anchorWindowHigh>0 && anchor.Price>=anchorWindowHigh*0.985m;

    double breakDistance=(double)(today.Close/lineToday-1m);
    double highDistance=(double)(today.High/lineToday-1m);

    double stateScore;
    // Breakout scores fall with distance: a close 5% above the line gives 42 - 13 = 29. Beyond
    // 12%, the score starts at 13 and bottoms out at -2.
    if(state==DiagonalResistanceState.Breakout)stateScore=breakDistance<=0.12d ? 42d-breakDistance*260d : 13d-Math.Min(15d,(breakDistance-0.12d)*80d);
    else if(state==DiagonalResistanceState.Touch)stateScore=38d-Math.Abs(highDistance)*360d-Math.Abs(breakDistance)*40d;
    else stateScore=16d-Math.Abs(highDistance)*160d;

    // Each touch up to five adds 10, each violation costs 16, and a line with exactly two touches
    // loses 4 more.
    double score=
      Math.Min(priceTouches.Count,5)*10
     +recentTouches*3
     -violations*16
     +(double)descentPct*0.8
     +stateScore
     +(acceptedHighestAnchor ? 22 : 0)
     +(majorPrimaryAnchor ? 8 : 0)
     +(priceTouches.Count==2 ? -4 : 0);

    // Anchors holds every touch in bar order; IsMajorFirstAnchor reads its first element.
    results.Add(new DiagonalResistanceResult
    {
     LineToday=lineToday,
     State=state,
     Score=score,
     Touches=priceTouches.Count,
     Violations=violations,
     Anchors=priceTouches.OrderBy(p=>p.Index).ToList(),
     DebugCandidates=new List<DiagonalResistanceResult>()
    });
   }
  }

  if(results.Count==0)return null;
  var ordered=results.OrderByDescending(x=>x.Score).ThenByDescending(x=>x.LineToday).ToList();
  var chosen=SelectHumanLine(ordered,candles);
  return new DiagonalResistanceResult
  {
   LineToday=chosen.LineToday,
   State=chosen.State,
   Score=chosen.Score,
   Touches=chosen.Touches,
   Violations=chosen.Violations,
   Anchors=chosen.Anchors,
   DebugCandidates=ordered
  };
 }

 /// <summary>
 /// Overrides the top line in two cases. A zero-violation breakout less than 1% above its line
 /// yields to the best zero-violation touch line that is still above the close and scores within 20
 /// points. A breakout more than 8% above its line yields to the highest zero-violation breakout
 /// line that is at least 4% higher, with the close no more than 8% over it and a major earliest
 /// touch.
 /// </summary>
 private static DiagonalResistanceResult SelectHumanLine(List<DiagonalResistanceResult> ordered,IList<CandleData> candles)
 {
  var chosen=ordered[0];
  var today=candles[candles.Count-1];
  double chosenGap=chosen.State==DiagonalResistanceState.Breakout
    ? (double)(today.Close/chosen.LineToday-1m)
    : 0d;

  if(chosen.State==DiagonalResistanceState.Breakout && chosen.Violations==0 && chosenGap>0 && chosenGap<0.010)
  {
   var fresherTouch=ordered.Where(x=>x.State==DiagonalResistanceState.Touch &&
      x.LineToday>today.Close &&
      x.Violations==0 &&
      x.Score>=chosen.Score-20d)
     .OrderByDescending(x=>x.Score).FirstOrDefault();
   if(fresherTouch!=null)return fresherTouch;
  }

  if(chosen.State==DiagonalResistanceState.Breakout && chosenGap>0.080)
  {
   var fresherNearby=ordered
    .Where(c=>c.State==DiagonalResistanceState.Breakout &&
      c.Violations==0 &&
      c.Anchors.Count>=2 &&
      c.LineToday>=chosen.LineToday*1.04m &&
      today.Close<=c.LineToday*1.08m &&
      IsMajorFirstAnchor(c,candles))
    .OrderByDescending(c=>c.LineToday)
    .ThenByDescending(c=>c.Score)
    .FirstOrDefault();
   if(fresherNearby!=null)return fresherNearby;
  }
  return chosen;
 }

 private static bool IsMajorFirstAnchor(DiagonalResistanceResult candidate,IList<CandleData> candles)
 {
  if(candidate.Anchors==null || candidate.Anchors.Count==0)return false;
  int firstIndex=candidate.Anchors[0].Index;
  // Capping the window at count - 2 keeps the last bar out of the 81-bar window around the
  // earliest touch.
  decimal major=MaxHigh(candles,Math.Max(0,firstIndex-40),Math.Min(candles.Count-2,firstIndex+40));
  return major>0 && candidate.Anchors[0].Price>=major*0.94m;
 }

 /// <summary>
 /// Each bar from 180 before the last through the last can give two points. Its high counts if it
 /// is a swing high three bars each side or one of the last four bars. Its body top counts if it is
 /// a local body high more than 1.5% below the high. Points are sorted by bar, with the higher
 /// price first.
 /// </summary>
 private static List<DiagonalResistancePoint> BuildPoints(IList<CandleData> candles)
 {
  int last=candles.Count-1;
  int start=Math.Max(0,last-LOOKBACK);
  var points=new List<DiagonalResistancePoint>();
  for(int i=start;i<=last;i++)
  {
   if(IsLocalHigh(candles,i,3) || i>=last-3)
   {
    points.Add(new DiagonalResistancePoint{Index=i,Date=candles[i].Date,Price=candles[i].High});
   }
   decimal body=Math.Max(candles[i].Open,candles[i].Close);
   if(IsLocalBodyHigh(candles,i,3) && body<candles[i].High*0.985m)
   {
    points.Add(new DiagonalResistancePoint{Index=i,Date=candles[i].Date,Price=body});
   }
  }
  return points.OrderBy(p=>p.Index).ThenByDescending(p=>p.Price).ToList();
 }

 /// <summary>
 /// Equal neighbouring highs do not disqualify a bar, and the window is clipped at both ends of the
 /// series.
 /// </summary>
 private static bool IsLocalHigh(IList<CandleData> candles,int idx,int window)
 {
  int last=candles.Count-1;
  int from=Math.Max(0,idx-window);
  int to=Math.Min(last,idx+window);
  for(int i=from;i<=to;i++)
  {
   if(i==idx)continue;
   if(candles[i].High>candles[idx].High)return false;
  }
  return true;
 }

 private static bool IsLocalBodyHigh(IList<CandleData> candles,int idx,int window)
 {
  int last=candles.Count-1;
  int from=Math.Max(0,idx-window);
  int to=Math.Min(last,idx+window);
  decimal body=Math.Max(candles[idx].Open,candles[idx].Close);
  for(int i=from;i<=to;i++)
  {
   if(i==idx)continue;
   decimal other=Math.Max(candles[i].Open,candles[i].Close);
   if(other>body)return false;
  }
  return true;
 }

 /// <summary>
 /// Returns 0 for an empty or out-of-range span, which callers treat as no data.
 /// </summary>
 private static decimal MaxHigh(IList<CandleData> candles,int from,int toInclusive)
 {
  decimal result=0m;
  for(int i=Math.Max(0,from);i<=Math.Min(candles.Count-1,toInclusive);i++)
   if(candles[i].High>result)result=candles[i].High;
  return result;
 }

 /// <summary>
 /// Skips non-positive lows and returns 0 when the range has no positive low.
 /// </summary>
 private static decimal MinLow(IList<CandleData> candles,int from,int toInclusive)
 {
  decimal result=0m;
  for(int i=Math.Max(0,from);i<=Math.Min(candles.Count-1,toInclusive);i++)
   if(candles[i].Low>0 && (result==0m || candles[i].Low<result))result=candles[i].Low;
  return result;
 }
}
}
