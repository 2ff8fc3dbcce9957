/*
 * Counts occurrences under one identifier; Inc raises value by one from zero.
 */
namespace PelteLin.NET
{
  public class CounterItem
  {
    public string Id = string.Empty;
    public int value = 0;

    public CounterItem(string counterid)
    {
      Id = counterid;
    }

    public void Inc()
    {
      value++;
    }
  }
}
