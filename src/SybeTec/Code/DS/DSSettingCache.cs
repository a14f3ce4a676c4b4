using System.Data;
using SybeTec.Code.Models;

namespace SybeTec.Code.DS
{
    /// <summary>
    /// 设置缓存：字典和访问令牌两张表，列取自各自的实体
    /// </summary>
    public class DSSettingCache : DataSet
    {
        public DictionaryDataTable Dictionary { get; } = new DictionaryDataTable();
        public TokensDataTable Tokens { get; } = new TokensDataTable();

        public DSSettingCache()
        {
            DataSetName = "DSSettingCache";
            Tables.Add(Dictionary);
            Tables.Add(Tokens);
        }

        public class DictionaryDataTable : DataTable
        {
            public DictionaryDataTable() : base("Dictionary")
            {
                DSOperatorCache.AddModelColumns(this, "dictid", typeof(DictionaryItem));
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public DataRow FindBydictid(long dictid)
            {
                return Rows.Find(dictid);
            }
        }

        public class TokensDataTable : DataTable
        {
            public TokensDataTable() : base("Tokens")
            {
                DSOperatorCache.AddModelColumns(this, "kind", typeof(TokenItem));
            }

            public DataRow FindBykind(int kind)
            {
                return Rows.Find(kind);
            }
        }
    }
}
