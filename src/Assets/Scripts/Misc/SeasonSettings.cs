/*
 * Works out once, at type initialization, which named season today's UTC day and month fall in,
 * and exposes it as CurrentSeason for other code such as the menu music choice. Dates ignore the
 * year and compare month first, then day, so a range can wrap past the new year.
 */
using System;
using Quantum.Retimed.Assets;

public static class SeasonSettings {
  /// <summary>
  /// Checked in array order by the static constructor; where ranges overlap, the last matching
  /// entry wins.
  /// </summary>
  public static readonly SeasonSetting[] Seasons     = new[]
  {
    new SeasonSetting {Season = Season.Named_Christmas, Range = new DateRange(1, 12, 6, 1), },
    new SeasonSetting {Season = Season.Named_Halloween, Range = new DateRange(23, 10, 6, 11), },
  };
  public static readonly Season        CurrentSeason;

  static SeasonSettings() {
    var date = new Date(DateTime.UtcNow.Day, DateTime.UtcNow.Month);
    CurrentSeason = Season.Named_Default;

    // There is no break, so a later match overwrites an earlier one; if nothing matches,
    // Named_Default stays.
    for (var i = 0; i < Seasons.Length; i++) { if (Seasons[i].Range.IsInRange(date)) { CurrentSeason = Seasons[i].Season; } }
  }

  public struct Date {
    public int Day;
    public int Month;

    public Date(int day, int month) {
      Day   = day;
      Month = month;
    }

    public static bool operator >(Date a, Date b) {
      if (a.Month == b.Month) { return a.Day > b.Day; }
      return a.Month > b.Month;
    }

    public static bool operator <(Date a, Date b) {
      if (a.Month == b.Month) { return a.Day < b.Day; }
      return a.Month < b.Month;
    }

    public static bool operator >=(Date a, Date b) {
      if (a.Month == b.Month) { return a.Day >= b.Day; }
      return a.Month >= b.Month;
    }

    public static bool operator <=(Date a, Date b) {
      if (a.Month == b.Month) { return a.Day <= b.Day; }
      return a.Month <= b.Month;
    }
  }

  public struct DateRange {
    public Date StartDate;
    public Date EndDate;

    public DateRange(int startDay, int startMonth, int endDay, int endMonth) {
      StartDate = new Date(startDay, startMonth);
      EndDate   = new Date(endDay, endMonth);
    }

    public bool IsInRange(Date date) {
      var isInRangeWithinYear  = StartDate < EndDate && StartDate <= date && date <= EndDate;
      // Example for the wrapping Christmas range, Dec 1 to Jan 6, on Jan 3: EndDate < StartDate
      // because month 1 < 12; StartDate <= date fails, but EndDate >= date holds (same month, 6 >=
      // 3), so the date is in range.
      var isInRangeSpanningYear = EndDate < StartDate && (StartDate <= date || EndDate >= date);

      return isInRangeWithinYear || isInRangeSpanningYear;
    }
  }

  public class SeasonSetting {
    public Season    Season;
    public DateRange Range;
  }
}
