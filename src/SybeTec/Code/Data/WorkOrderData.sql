create table c_workorderitem(id integer, createtime text, state int, typeid int, creator int, allotoperatorid int, groupid int, cc text, channel int, deadline text, handletime text, handler int, replys text, level int, content text, contenttype int, isdel int, ticks integer, visitorid text, sessionid integer);
-- synced work orders are replaced by id; local ones not yet on the server (id 0) may be several
create unique index ux_workorderitem_id on c_workorderitem(id) where id<>0;
