/*
 * Keeps a local SQLite copy of knowledge question-and-answer data: category rows in knowledge_type
 * and question rows in knowledge_question. The constructor resolves the database file once and
 * stores its connection string. After that, each method logs and returns early if that string is
 * empty; otherwise it opens its own short-lived connection. The two max-ticks readers report the
 * newest ticks value held in each table, UpdateLocalData upserts incoming category and question
 * rows in one transaction, and the list and answer readers return only rows whose isdel is 0.
 * Every method shares one static reader-writer lock, so reads may overlap while an update runs
 * alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SybeTec.Code.Common;
using SybeTec.Code.Models;
using System.Web.UI;
using System.Data;
using System.Data.SQLite;

namespace SybeTec.Code.Data
{
    /// <summary>
    /// 知识问答数据处理
    /// </summary>
    public class KnowledgeData:BaseData
    {
        /// <summary>
        /// 数据库并发锁
        /// </summary>
        private static System.Threading.ReaderWriterLockSlim _rwLock = new System.Threading.ReaderWriterLockSlim();

        /// <summary>
        /// 打开当前账号缓存目录下的知识问答库（不存在时从模板复制）
        /// </summary>
        public KnowledgeData()
        {
            // When GetSqliteFile yields null, _ConnectionString is not assigned here, and each
            // method below treats a null or empty connection string as no database: it logs and
            // returns its failure value.
            string file = GetSqliteFile("KnowledgeData.db", "knowledge.db");
            if (file != null)
            {
                _ConnectionString = GetSQLiteConnectionString(file);
            }
        }


        /// <summary>
        /// 获取知识问答类型最新的ticks
        /// </summary>
        /// <returns></returns>
        public long GetTypeMaxTicks()
        {
            // -1 is the failure value. It is returned when no connection string is set, and also
            // when opening or querying fails, because ticks is only reassigned after the scalar
            // converts without throwing.
            long ticks = -1;
            //本地类型
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("未设置本地数据库连接！");
                return ticks;
            }
            try
            {
                // The lock is static, so it is shared by every KnowledgeData instance in the
                // process, whichever file each one opened. Readers run together but wait for any
                // UpdateLocalData writer. A ReaderWriterLockSlim built with the default
                // constructor does not allow recursion, so code holding this lock must not call
                // another method of this class.
                _rwLock.EnterReadLock();
                // The maximum covers the whole table, including rows flagged isdel, so deleted
                // records still count toward the newest value. On an empty table SQLite's max
                // yields NULL, and the result then depends on how CheckData.Check_Long converts
                // it.
                string sql = "select max(ticks) from knowledge_type";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            // A query or conversion failure is logged here and leaves ticks at -1.
                            // The outer catch handles failures before the query, such as opening
                            // the connection.
                            ticks = CheckData.Check_Long(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("获取知识问答类型最大ticks时出现错误：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                LogHelper.Log("获取知识问答类型最大ticks时出现错误：" + ex.ToString());
            }
            finally
            {
                // Releases the read lock after both successful and logged-failure paths, so an
                // error does not keep UpdateLocalData waiting.
                _rwLock.ExitReadLock();
            }
            return ticks;
        }

        /// <summary>
        /// 获取知识问答问题最新的ticks
        /// </summary>
        /// <returns></returns>
        public long GetQuestionMaxTicks()
        {
            // Same pattern as GetTypeMaxTicks, applied to knowledge_question, with -1 for an unset
            // connection or any failure.
            long ticks = -1;
            //本地类型
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("未设置本地数据库连接！");
                return ticks;
            }
            try
            {
                _rwLock.EnterReadLock();
                // As with categories, rows flagged isdel are included in the maximum.
                string sql = "select max(ticks) from knowledge_question";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            // Failure here is logged and leaves ticks at -1.
                            ticks = CheckData.Check_Long(helper.ExecuteScalar(sql));
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("获取知识问答问题最大ticks时出现错误：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }


            }
            catch (Exception ex)
            {
                LogHelper.Log("获取知识问答问题最大ticks时出现错误：" + ex.ToString());
            }
            finally
            {
                // Releases the read lock on every path that entered the try block.
                _rwLock.ExitReadLock();
            }

            return ticks;

        }

        /// <summary>
        /// 用服务器端同步数据替换本地数据中的数据
        /// </summary>
        /// <param name="types"></param>
        /// <param name="questions"></param>
        /// <returns></returns>
        public bool UpdateLocalData(List<KnowledgeTypeItem> types, List<KnowledgeQuestionItem> questions)
        {
            // Returns true only when the commit completes. If both arguments are null or empty, an
            // empty transaction is still committed and the result is true.
            bool ret = false;
            //本地类型
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("未设置本地数据库连接！");
                return ret;
            }

            try
            {
                // The write lock blocks the read methods of every instance until the batch has
                // been committed or rolled back.
                _rwLock.EnterWriteLock();
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();

                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        // Categories and questions share one transaction. If any row fails, rows
                        // from both lists already executed in this call are rolled back together.
                        helper.BeginTransaction();
                        try
                        {
                            string sql = "";
                            // One dictionary is reused for all rows. It is cleared per row because
                            // Dictionary.Add throws on a key that is already present.
                            Dictionary<string, object> pms = new Dictionary<string, object>();

                            if (types != null&&types.Count>0)
                            {
                                // insert or replace makes each row an upsert: a row that conflicts
                                // with an existing one on a uniqueness constraint replaces it
                                // instead of failing the batch. isdel is stored exactly as
                                // received, so deleted records are kept as flagged rows, and the
                                // read methods filter them out.
                                sql =@"insert or replace into knowledge_type(id,name,pid,seq,ticks,isdel,createtime,operatorid) 
                                   values(@id,@name,@pid,@seq,@ticks,@isdel,@createtime,@operatorid);";
                           foreach (KnowledgeTypeItem item in types)
                                {
                                    pms.Clear();
                                    pms.Add("id", item.id);
                                    pms.Add("name", item.name);
                                    pms.Add("pid", item.pid);
                                    pms.Add("seq", item.seq);
                                    pms.Add("ticks", item.ticks);
                                    pms.Add("isdel", item.isdel);
                                    pms.Add("createtime", item.createtime);
                                    pms.Add("operatorid", item.operatorid);

                                    // The same command object executes every row, so parameters
                                    // left on it by the previous row are removed before the next
                                    // execution.
                                    comm.Parameters.Clear();
                                    helper.Execute(sql, pms);
                                }
                            }

                            if (questions != null&&questions.Count>0)
                            {
                                // Same upsert for questions. It writes the question text and the
                                // nine columns question1 to question9, all ten of which GetAnswers
                                // compares against.
                                sql = @"insert or replace into knowledge_question(id,question,typeid,keywords,seq,ticks,isdel,question1,question2,question3,question4,question5,question6,question7,question8,question9,answer,span,contenttype,contentlink,coverimage,summary,passed,createtime,operatorid) 
                                  values(@id,@question,@typeid,@keywords,@seq,@ticks,@isdel,@question1,@question2,@question3,@question4,@question5,@question6,@question7,@question8,@question9,@answer,@span,@contenttype,@contentlink,@coverimage,@summary,@passed,@createtime,@operatorid);
";

                                foreach (KnowledgeQuestionItem item in questions)
                                {
                                    // Cleared for the same reason as in the category loop: the
                                    // keys repeat on every row.
                                    pms.Clear();
                                    pms.Add("id", item.id);
                                    pms.Add("question", item.question);
                                    pms.Add("typeid", item.typeid);
                                    pms.Add("keywords", item.keywords);
                                    pms.Add("seq", item.seq);
                                    pms.Add("ticks", item.ticks);
                                    pms.Add("isdel", item.isdel);
                                    pms.Add("question1", item.question1);
                                    pms.Add("question2", item.question2);
                                    pms.Add("question3", item.question3);
                                    pms.Add("question4", item.question4);
                                    pms.Add("question5", item.question5);
                                    pms.Add("question6", item.question6);
                                    pms.Add("question7", item.question7);
                                    pms.Add("question8", item.question8);
                                    pms.Add("question9", item.question9);
                                    pms.Add("answer", item.answer);
                                    pms.Add("span", item.span);
                                    pms.Add("contenttype", item.contenttype);
                                    pms.Add("contentlink", item.contentlink);
                                    pms.Add("coverimage", item.coverimage);
                                    pms.Add("summary", item.summary);
                                    pms.Add("passed", item.passed);
                                    pms.Add("createtime", item.createtime);
                                    pms.Add("operatorid", item.operatorid);

                                    comm.Parameters.Clear();
                                    helper.Execute(sql, pms);
                                }
                             }
                            // Commit runs once, after both loops. ret becomes true only if the
                            // commit returns without throwing.
                            helper.Commit();
                            ret = true;
                        }
                        catch (Exception ex)
                        {
                            LogHelper.Log("更新知识问答数据发生错误：" + ex.ToString());
                            // Any failing row lands here: earlier rows of this call are undone and
                            // the method returns false.
                            helper.Rollback();
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached for failures outside the row loops, such as opening the connection or a
                // rollback that throws; ret stays false.
                LogHelper.Log("更新知识问答数据发生错误：" + ex.ToString());
            }
            finally
            {
                // Releases the write lock so the waiting readers can proceed.
                _rwLock.ExitWriteLock();
            }

            return ret;
        }

        /// <summary>
        /// 获取知识问答类型
        /// </summary>
        /// <returns></returns>
        public List<KnowledgeTypeItem> GetKnowledgeTypeList()
        {
            // null, rather than an empty list, is returned when the connection string is missing
            // or the query fails, so a null result marks failure.
            List<KnowledgeTypeItem> lst = null;
            //本地类型
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("未设置本地数据库连接！");
                return lst;
            }
            try
            {
                _rwLock.EnterReadLock();
                // Only rows with isdel=0 are read. No ORDER BY is given, so seq is not applied and
                // row order is whatever SQLite returns.
                string sql = @"select id,
       name,
       pid,
       seq,
       ticks,
       isdel,
       createtime,
       operatorid from knowledge_type where isdel=0";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            DataTable dt = helper.Select(sql);
                            // The selected rows are handed to CheckData.RowsToList to build
                            // KnowledgeTypeItem objects. A failure here is logged and leaves lst
                            // null.
                            lst = CheckData.RowsToList<KnowledgeTypeItem>(dt.Select(""));
                        }
                        catch (Exception ex)
                        {

                            LogHelper.Log("获取知识问答类型时出错：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached for failures before the query, such as opening the connection; the
                // result stays null.
                LogHelper.Log("获取知识问答类型时出错：" + ex.ToString());
            }
            finally
            {
                _rwLock.ExitReadLock();
            }

            return lst;
        }

        /// <summary>
        /// 获取知识问答问题
        /// </summary>
        /// <returns></returns>
        public List<KnowledgeQuestionItem> GetKnowledgeQuestionList()
        {
            // As with categories, null signals a missing connection string or a failed query.
            List<KnowledgeQuestionItem> lst = null;
            //本地类型
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("未设置本地数据库连接！");
                return lst;
            }
            try
            {
                _rwLock.EnterReadLock();
                // Reads every non-deleted question with all ten question columns and the answer
                // fields. There is no ORDER BY, so seq is not applied.
                string sql = @"select id,
       question,
       typeid,
       keywords,
       seq,
       ticks,
       isdel,
       question1,
       question2,
       question3,
       question4,
       question5,
       question6,
       question7,
       question8,
       question9,
       answer,
       span,
       contenttype,
       contentlink,
       coverimage,
       summary,
       passed,
       createtime,
       operatorid from knowledge_question where isdel=0";
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            DataTable dt = helper.Select(sql);
                            // Rows become KnowledgeQuestionItem objects. A mapping or query
                            // failure is logged and leaves lst null.
                            lst = CheckData.RowsToList<KnowledgeQuestionItem>(dt.Select(""));
                        }
                        catch (Exception ex)
                        {

                            LogHelper.Log("获取知识问答问题时出错：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                LogHelper.Log("获取知识问答问题时出错：" + ex.ToString());

            }
            finally
            {
                // Releases the read lock on every path that entered the try block.
                _rwLock.ExitReadLock();
            }

            return lst;


        }


        /// <summary>
        /// 精确匹配，获取可能的答案
        /// </summary>
        /// <param name="question"></param>
        /// <returns></returns>
        public List<QuestionAnswerItem> GetAnswers(string question)
        {
            // null is returned for an empty question, a cleaned question longer than 100
            // characters, a missing connection string or a query failure.
            List<QuestionAnswerItem> lst = null;
            if (string.IsNullOrEmpty(question))
            {
                return lst;
            }

            //问题带标签，需要先去除，因为在解析时服务器会去除

            question = StringHelper.HtmlToTxt(question);
            // Tags are stripped and SqlSafeString is applied before the length test, so the
            // 100-character limit applies to the cleaned text. For example, a 130-character input
            // that the two helpers reduce to 90 characters still passes. A stored question matches
            // only if it equals the text in this cleaned form.
            question = StringHelper.SqlSafeString(question,true);
            // Questions longer than 100 characters after cleaning are not looked up and yield
            // null, not an empty result.
            if (question.Length > 100)
            {
                return lst;
            }



            //本地类型
            if (string.IsNullOrEmpty(_ConnectionString))
            {
                LogHelper.Log("未设置本地数据库连接！");
                return lst;
            }
            try
            {
                _rwLock.EnterReadLock();
                // Ten selects, one for each of the columns question and question1 to question9,
                // each keep non-deleted rows whose column equals @question exactly. UNION ALL does
                // not remove duplicates, so a record whose text appears in two of these columns
                // comes back twice. For example, if question and question3 both equal the input,
                // the result holds two rows with the same id. No ORDER BY is applied to the
                // combined rows.
                string sql = @"select * from (select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question1 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question2 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question3 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question4 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question5 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question6 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question7 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question8 =@question
                    UNION ALL
                    select id,
                    question,
                    typeid,
                    keywords,
                    seq,
                    ticks,
                    isdel,
                    question1,
                    question2,
                    question3,
                    question4,
                    question5,
                    question6,
                    question7,
                    question8,
                    question9,
                    answer,
                    span,
                    contenttype,
                    contentlink,
                    coverimage,
                    summary,
                    passed,
                    createtime,
                    operatorid from knowledge_question where isdel=0 and question9 =@question) as a";
                Dictionary<string, object> pms = new Dictionary<string, object>();
                // One parameter is bound once and serves all ten comparisons in the union.
                pms.Add("question", question);
                using (SQLiteConnection conn = new SQLiteConnection(_ConnectionString))
                {
                    using (SQLiteCommand comm = new SQLiteCommand())
                    {
                        conn.Open();
                        comm.Connection = conn;
                        SQLiteHelper helper = new SQLiteHelper(comm);
                        try
                        {
                            // The combined rows, including every question column, are mapped to
                            // QuestionAnswerItem. A failure is logged and the method returns null.
                            DataTable dt = helper.Select(sql, pms);
                            lst = CheckData.RowsToList<QuestionAnswerItem>(dt.Select(""));
                        }
                        catch (Exception ex)
                        {

                            LogHelper.Log("获取答案时出错：" + ex.ToString());
                        }
                        conn.Close();
                    }
                }

            }
            catch (Exception ex)
            {
                // Reached for failures before the query, such as opening the connection; the
                // result stays null.
                LogHelper.Log("获取答案时出错：" + ex.ToString());

            }
            finally
            {
                // Releases the read lock so that a waiting UpdateLocalData can take the write
                // lock.
                _rwLock.ExitReadLock();
            }

            return lst;

        }
    }
}
