/*
 * Declares enumerations for search direction, SearchJourney states, and plain-text versus regex
 * search modes.
 */
namespace FindReplace
{
  public enum SearchDirection
  {
    Up, // backwards
    Down, // forwards
  };

  enum SearchJourney
  {
    NoPattern = 0,
    NothingPerformed,
    NewAndNoAvail,
    ConcludedAndIsReset,
    Effective,
  };

  public enum SearchMode
  {
    Text = 0,
    Regex
  };
}
