create table SettingItems(paramname text primary key, paramvalue text);
