/*
 * Holds one operator's record as a flat set of public read-write properties with no logic,
 * validation or link between fields, so every value is whatever the caller assigns.
 */
using System;

namespace SybeTec.Code.Models;

public class DummyOperatorItem
{
    public long operatorid { get; set; }

    public string operatorname { get; set; }

    public string friendlyname { get; set; }

    public string signature { get; set; }

    public long groupid { get; set; }

    public long roleid { get; set; }

    public string avatar { get; set; }

    public int sex { get; set; }

    public string mobile { get; set; }

    public string tel { get; set; }

    public string address { get; set; }

    public string email { get; set; }

    public string weixin { get; set; }

    public string qq { get; set; }

    public string postcode { get; set; }

    public int age { get; set; }

    public string country { get; set; }

    public string province { get; set; }

    public string city { get; set; }

    public int status { get; set; }

    /// <summary>
    /// Unassigned DateTime properties such as this one and freestarttime stay at DateTime.MinValue,
    /// because the empty constructor sets nothing.
    /// </summary>
    public DateTime lastlogintime { get; set; }

    public string lastloginip { get; set; }

    public string lastloginlocation { get; set; }

    public long ticks { get; set; }

    public string wxqrcode { get; set; }

    public long generalid { get; set; }

    /// <summary>
    /// Kept as one string beside the numeric generalid; nothing here parses it or keeps the two in
    /// step.
    /// </summary>
    public string generalids { get; set; }

    public string generalnum { get; set; }

    public string sessionid { get; set; }

    public string seatnum { get; set; }

    public int isautocall { get; set; }

    public DateTime freestarttime { get; set; }

    public int skills { get; set; }

    /// <summary>
    /// Leaves every string null and every number zero until a caller sets it.
    /// </summary>
    public DummyOperatorItem()
    {
    }
}
