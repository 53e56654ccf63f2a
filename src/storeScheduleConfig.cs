/// <summary>
/// The store card bundle from a day of the week (0 = Sunday) and hour on.
/// </summary>
public class storeScheduleConfig
{
    public int startDay { get; set; }

    public int startHour { get; set; }

    public int bundleID { get; set; }
}
