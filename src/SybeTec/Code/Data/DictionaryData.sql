create table DictionaryItem(dictid integer primary key, name text, content text, kind int, seq int, isdel int, ticks integer, pid integer, num int);
