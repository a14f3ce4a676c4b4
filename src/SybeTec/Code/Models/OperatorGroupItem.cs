/*
 * Holds one group's record as plain read-write properties, with no checks on isdel, pid or seq
 * values.
 */
namespace SybeTec.Code.Models;

public class OperatorGroupItem
{
    public long groupid { get; set; }

    public string groupname { get; set; }

    public string remark { get; set; }

    public int isdel { get; set; }

    public long pid { get; set; }

    public int seq { get; set; }

    public OperatorGroupItem()
    {
    }
}
