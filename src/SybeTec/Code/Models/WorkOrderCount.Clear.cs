namespace SybeTec.Code.Models
{
    public partial class WorkOrderCount
    {
        /// <summary>
        /// 各项数量清零
        /// </summary>
        public void Clear()
        {
            waitme = ccme = waitallot = waitreply = processing = 0;
        }
    }
}
