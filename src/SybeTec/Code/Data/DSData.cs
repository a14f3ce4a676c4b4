using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SybeTec.Code.Models;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 调度服务返回的账号服务地址缓存（缓存目录下的ds.json）
    /// </summary>
    public class DSData
    {
        static readonly object locker = new object();

        string DSFile
        {
            get { return Config.CacheDir + "ds.json"; }
        }

        List<DSItem> Load()
        {
            return File.Exists(DSFile) ? JsonConvert.DeserializeObject<List<DSItem>>(File.ReadAllText(DSFile)) ?? new List<DSItem>() : new List<DSItem>();
        }

        public DSItem GetDSItem(long accountId)
        {
            lock (locker)
            {
                return Load().FirstOrDefault(d => d.accountid == accountId);
            }
        }

        public void AddDSItem(DSItem item)
        {
            lock (locker)
            {
                List<DSItem> items = Load();
                items.RemoveAll(d => d.accountid == item.accountid);
                items.Add(item);
                Directory.CreateDirectory(Config.CacheDir);
                File.WriteAllText(DSFile, JsonConvert.SerializeObject(items));
            }
        }

        public void RemoveDSFile()
        {
            lock (locker)
            {
                File.Delete(DSFile);
            }
        }
    }
}
