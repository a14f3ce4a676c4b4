-- 历史数据库（每个账号一份）：历史同步写入，通话记录窗口和报表读取
-- 通话记录：CallType 0 呼出，其他 呼入；InOperatorID 接听或拨打的坐席（呼入未接为0）；AcceptTime 等待秒数，HandleTime 通话秒数；status 通话结果 0-4（2 留言）；dictid 通话结果字典
create table T_Record(callid text primary key, userid text, fansid text, usertel text, fanstel text, fansexten text, filename text,
  CallType integer, status integer, HandleTime integer, AcceptTime integer, begintime text, endtime text, remark text, memo text,
  filesize integer, updatetime text, InOperatorID integer, dictid integer, ActualTime datetime, DistributeLastTime datetime,
  userprice real, fansprice real, total real);
-- 同步标记：每月一行，记下历史文件号、已读行数和各日志已读行数
create table HistorySynMarkItem(dm datetime primary key, historynumber integer default 1, historyreadline integer default 0, historyticks integer default 0,
  editlogreadline integer default 0, editlogticks integer default 0, operatorlogreadline integer default 0, operatorlogticks integer default 0,
  replylogreadline integer default 0, replylogticks integer default 0);
-- 修改日志（OL_ID、OL_RESULTDATA）和操作日志（坐席状态变更：OL_OWNER 坐席名，OL_OWNERGUID 坐席ID，OL_TYPE 状态 0离线 1在线 2离开 3忙碌）
create table C_HistoryOperationLog(OL_ID text, OL_OWNER text, OL_OWNERGUID integer, OL_TYPE integer, OL_ACTIONNAME text, OL_ACTIONTIME datetime,
  OL_IP text, OL_MAC text, OL_TASKID integer, OL_PHASEID integer, OL_ROUNDID integer, OL_EXEC_STATUS text, OL_RESULTDATA text, OL_RESULTDATAEX text);
-- 回复日志
create table 聊天记录(ID integer primary key autoincrement, InputMessage text, Device text, Handle text, Content integer, ContactId integer, IsSend datetime,
  MsgLocalID integer, UIN text, FriendID text, NickName text, DisplayName text, sbType integer);
-- 报表读取的统计表：都由上面的通话记录和操作日志得出
create view report_group as select 0 as groupid, InOperatorID as operatorid, CallType<>0 as inboundnum, CallType=0 as outnum, dictid>0 as followupnum,
  HandleTime>0 as answer1, 0 as status, ActualTime as starttime, ActualTime as endtime from T_Record;
create view inboundcall as select case when CallType<>0 then InOperatorID end as operatorid, case when CallType=0 then InOperatorID end as outoperatorid,
  AcceptTime as waittimesec, HandleTime as communicationsec, ActualTime as starttime, ActualTime as endtime from T_Record;
create view leavingwords as select case when CallType<>0 then InOperatorID end as operatorid, case when CallType=0 then InOperatorID end as outoperatorid,
  ActualTime as starttime, ActualTime as endtime from T_Record where status=2;
create view operators as select distinct OL_OWNERGUID as operatorid, OL_OWNER as operatorname, 0 as status from C_HistoryOperationLog where OL_OWNER is not null;
create view operatorstatuslog as select OL_OWNER as operatorname, OL_TYPE as status, OL_ACTIONTIME as createtime from C_HistoryOperationLog where OL_OWNER is not null;
create view attendance as select OL_OWNER as operator, OL_TYPE as status, OL_ACTIONTIME as acttime, OL_IP as actip, OL_MAC as actlocation from C_HistoryOperationLog where OL_OWNER is not null;
-- 聊天记录：主窗口收到的会话消息（MsgID 会话内的序号）；会话即消息按会话汇总
create table HistoryMsg(MsgID integer, HMsgID text, SessionId integer, Type integer, CreateTime datetime, AdminCode text, AdminName text,
  VisitorCode text, VisitorName text, Content text, PravateToCode text, VisitStatus integer, IsRevoke integer);
create view HSession as select SessionId, AdminCode, AdminName, VisitorCode, VisitorName, min(CreateTime) as AddTime, max(MsgID) as MaxMsgID,
  0 as IsRead, VisitorName as Visitor from HistoryMsg group by SessionId;
