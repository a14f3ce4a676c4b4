-- CRM库模板（CRMData）：客户、客户与类型的关系、客户类型和客户组的时间戳
create table CustomItem(
  customid text primary key,
  channel integer, channelnote text, webid text, oaid text, oamark text, appid text, appmark text, wxid text, wxuin text,
  name text, age integer, sex integer, tel text, qq text, weixin text, weibo text, address text, email text, remark text,
  company text, os text, browser text, pageurl text, pagetitle text, pagerefer text, searchkey text,
  country text, province text, city text,
  createtime datetime, updatetime datetime, modifier integer, owner integer, shares text,
  groupid integer, tags text, ticks integer, isdel integer default 0, contact text
);
create table CustomTagItem(
  id integer primary key,
  tagid integer, customid text, createtime datetime, operatorid integer, ticks integer, isdel integer default 0
);
create index CustomTagItem_customid on CustomTagItem(customid);
-- 客户及其类型：tagid为类型，tagisdel为关系的删除标记
create view vCustomItem as
  select a.*, b.tagid as tagid, b.isdel as tagisdel from CustomItem as a inner join CustomTagItem as b on (a.customid = b.customid);
create table CustomType(ownerid integer, ticks integer);
create table CustomGroup(ticks integer);
