-- Stand-in for the SQL Server built-ins that the given SQL calls, as MariaDB functions in the dbo database.
-- SQL Server is not available on Linux, MariaDB stands in. Load after db/schema.sql.
use dbo;

create or replace function GetDate() returns datetime return now();

create or replace function original_login() returns varchar(128) return substring_index(user(), '@', 1);

-- The last identity value of a table named Schema.Table: its next AUTO_INCREMENT value less one.
create or replace function IDENT_CURRENT(tableName varchar(200)) returns bigint
    return (select AUTO_INCREMENT - 1 from information_schema.tables
            where table_schema = substring_index(tableName, '.', 1) and table_name = substring_index(tableName, '.', -1));

-- The identity value that this session's last insert made, in the same batch.
create or replace function SCOPE_IDENTITY() returns bigint return last_insert_id();

-- The text of an element as SQL Server's value() and query() give it: the predefined entities decoded, &amp; last.
create or replace function XmlDecode(s longtext) returns longtext deterministic
    return replace(replace(replace(replace(replace(s, '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&apos;', ''''), '&amp;', '&');
