-- The classifier database in MariaDB's dialect. SQL Server schemas are MariaDB databases: Classif, Main,
-- Admin and dbo (functions and procedures). Running the file again recreates everything from scratch.
drop database if exists Main;
drop database if exists Admin;
drop database if exists dbo;
drop database if exists Classif;
create database Classif character set utf8mb4;
create database Main character set utf8mb4;
create database Admin character set utf8mb4;
create database dbo character set utf8mb4;

create table Classif.CL_TYPE (
    CL_ID int primary key,
    CL_NAME varchar(200),
    CL_STRUCT text,
    STATUS char(1) not null default 'A'
);

create table Classif.CL_TERMIN (
    CLT_ID int auto_increment primary key,
    CL_ID int not null,
    CLT_NAME varchar(200),
    CLT_DATA text,
    STATUS char(1) not null default 'A',
    DATE_ARCH datetime,
    ARCHIVER varchar(128)
);

-- Soil classifiers: the tables of the Soils dataset, columns in the dataset's order.
create table Classif.CL_UNIT (
    CLU_ID int auto_increment primary key,
    CLU_CODE varchar(50),
    CLU_NOTE varchar(200)
);

create table Classif.CL_FACTOR_TYPE (
    FT_ID int auto_increment primary key,
    FT_NAME varchar(200),
    FT_CODE varchar(50),
    FT_NOTE varchar(500),
    FT_VAL_MIN decimal(18,4),
    FT_VAL_MAX decimal(18,4),
    FT_VAL_INCREMENT decimal(18,4),
    FT_VAL_PREC int,
    FT_VAL_SCALE int,
    CLU_ID int references Classif.CL_UNIT (CLU_ID)
);

create table Classif.CL_FACTOR_TYPE_VALUE (
    FTV_ID int auto_increment primary key,
    FT_ID int references Classif.CL_FACTOR_TYPE (FT_ID),
    FTV_VALUE varchar(200)
);

create table Classif.CL_SOIL_CLASS (
    SC_ID int auto_increment primary key,
    SC_NAME varchar(200),
    STATUS char(1) not null default 'A'
);

create table Classif.CL_TEXTURE (
    CLT_ID int auto_increment primary key,
    CLT_NAME varchar(200),
    CLT_TYPE tinyint unsigned,
    CLT_IMAGE longblob,
    CLT_BL_R int,
    CLT_BL_G int,
    CLT_BL_B int,
    STATUS char(1) not null default 'A'
);

create table Classif.CL_PATTERN (
    CLP_ID int auto_increment primary key,
    CLP_PATTERN varchar(100)
);

create table Classif.CL_TEXTURE_PATTERN (
    CLP_ID int not null references Classif.CL_PATTERN (CLP_ID),
    CLT_ID int not null references Classif.CL_TEXTURE (CLT_ID),
    primary key (CLP_ID, CLT_ID)
);

create table Classif.CL_SOIL_KIND (
    SK_ID int auto_increment primary key,
    SC_ID int references Classif.CL_SOIL_CLASS (SC_ID),
    SK_GROUP varchar(200),
    SK_SUBGROUP1 varchar(200),
    SK_SUBGROUP2 varchar(200),
    SK_TYPE1 varchar(200),
    SK_TYPE2 varchar(200),
    SK_KIND varchar(200),
    CLT_ID int references Classif.CL_TEXTURE (CLT_ID),
    STATUS char(1) not null default 'A',
    DATE_ARCH datetime,
    ARCHIVER varchar(128)
);

create table Classif.CL_SOIL_GROUP_TYPE (
    GT_ID int auto_increment primary key,
    GT_NAME varchar(200),
    STATUS char(1) not null default 'A'
);

create table Classif.CL_SOIL_GROUP (
    SG_ID int auto_increment primary key,
    SK_ID int references Classif.CL_SOIL_KIND (SK_ID),
    GT_ID int references Classif.CL_SOIL_GROUP_TYPE (GT_ID),
    STATUS char(1) not null default 'A',
    DATE_ARCH datetime,
    ARCHIVER varchar(128)
);

create table Classif.CL_SOIL_GROUP_FACTOR (
    SG_ID int not null references Classif.CL_SOIL_GROUP (SG_ID),
    FT_ID int not null references Classif.CL_FACTOR_TYPE (FT_ID),
    STATUS char(1) not null default 'A',
    DATE_ARCH datetime,
    ARCHIVER varchar(128),
    primary key (SG_ID, FT_ID)
);

create table Classif.CL_SOIL_SUBKIND (
    SS_ID int auto_increment primary key,
    SG_ID int references Classif.CL_SOIL_GROUP (SG_ID),
    SS_NAME varchar(200),
    CLT_ID int references Classif.CL_TEXTURE (CLT_ID),
    CLT_BORE_ID int references Classif.CL_TEXTURE (CLT_ID),
    SS_FC_R int,
    SS_FC_G int,
    SS_FC_B int,
    SS_ENABLE tinyint(1),
    SS_DESCR varchar(1000),
    STATUS char(1) not null default 'A',
    DATE_ARCH datetime,
    ARCHIVER varchar(128)
);

create table Classif.CL_FACTOR_TYPE_VAL_RANGE (
    VR_ID int auto_increment primary key,
    SS_ID int references Classif.CL_SOIL_SUBKIND (SS_ID),
    FT_ID int references Classif.CL_FACTOR_TYPE (FT_ID),
    VR_MIN decimal(18,4),
    VR_MAX decimal(18,4),
    STATUS char(1) not null default 'A'
);

create table Classif.CL_GEO_INDEX (
    GI_ID int auto_increment primary key,
    GI_NAME varchar(200),
    GI_NOTE varchar(1000),
    GI_CODE varchar(50),
    GI_CODE_UNI varchar(50),
    CLT_ID int,
    GI_COLOR_R int,
    GI_COLOR_G int,
    GI_COLOR_B int,
    GI_ORDER int,
    STATUS char(1) not null default 'A',
    DATE_ARCH datetime,
    ARCHIVER varchar(128)
);

create table Classif.CL_SOIL_SUBKIND_ADJ (
    SSA_ID int primary key,
    SSA_NAME varchar(200),
    SSA_DESCR varchar(1000),
    STATUS char(1) not null default 'A',
    CREATOR varchar(128),
    DATE_CR datetime
);

-- Conventional signs, soil values, coordinate systems, districts, prefixes.
create table Classif.CL_USLOV (
    CL_USL_ID int auto_increment primary key,
    CENTER_TYPE int,
    MARK_TYPE int,
    STATUS char(1),
    DATE_CR datetime,
    CREATOR varchar(128),
    DATE_MODIF datetime,
    MODIFIER varchar(128),
    CL_USL_NAME varchar(200),
    NAME varchar(200)
);

create table Classif.CL_USLOV_COLOR (
    ID int primary key,
    CLT_CLASS_RANK int,
    CLT_NETWORK_TYPE int,
    COLOR int
);

create table Classif.CL_SAND_VALUES (
    SV_ID int auto_increment primary key,
    SANDS varchar(200),
    VAL_NOTATION varchar(50),
    VAL_045 decimal(18,4),
    VAL_055 decimal(18,4),
    VAL_065 decimal(18,4),
    VAL_075 decimal(18,4)
);

create table Classif.CL_NEL_SOIL_VALUES (
    NSV_ID int auto_increment primary key,
    SOIL_NAME varchar(200),
    IL_VAL_RANGE varchar(50),
    VAL_NOTATION varchar(50),
    VAL_045 decimal(18,4),
    VAL_055 decimal(18,4),
    VAL_065 decimal(18,4),
    VAL_075 decimal(18,4),
    VAL_085 decimal(18,4),
    VAL_095 decimal(18,4),
    VAL_105 decimal(18,4)
);

create table Classif.CL_NEL_SOIL_DEF_VALUES (
    NSV_DEF_ID int auto_increment primary key,
    SOIL_AGE varchar(50),
    SOIL_ORIGIN varchar(50),
    SOIL_NAME varchar(200),
    IL_VAL_RANGE varchar(50),
    VAL_035 decimal(18,4),
    VAL_045 decimal(18,4),
    VAL_055 decimal(18,4),
    VAL_065 decimal(18,4),
    VAL_075 decimal(18,4),
    VAL_085 decimal(18,4),
    VAL_095 decimal(18,4),
    VAL_105 decimal(18,4),
    VAL_12 decimal(18,4),
    VAL_14 decimal(18,4),
    VAL_16 decimal(18,4)
);

create table Classif.CL_COORDSYS_TYPE (
    ID int auto_increment primary key,
    NAME varchar(200),
    COORD_NMB int,
    NOTE varchar(500)
);

create table Classif.CL_COORDSYS (
    ID int auto_increment primary key,
    CS_TYPE_ID int references Classif.CL_COORDSYS_TYPE (ID),
    CS_NAME varchar(200),
    CS_NOTE varchar(500),
    CS_IND_SYS varchar(50),
    IS_ACTUAL tinyint(1)
);

create table Classif.CL_ADM_DISTRICT (
    ADM_ID int auto_increment primary key,
    ADM_NAME varchar(200)
);

create table Classif.PREFIKS (
    PRF_ID int auto_increment primary key,
    CODE_T_PK int,
    CODE_ST_PK int,
    CODE_P_PK int,
    CODE_S_PK int,
    GEONIM_ID int,
    TPNM_ID int,
    VT_ID int,
    SQROBJ_ID int,
    PRF_NAME varchar(200),
    PRF_PRINT_NAME varchar(200),
    PRF_SNAME_PR varchar(50),
    PRF_SNAME_ST varchar(50),
    PRF_CODE varchar(50),
    PRF_STATUS char(1)
);

-- Main: geodetic networks, and the documents that refer to organizations.
create sequence Main.SEQ_GBASE_NETWORK start with 1;

create table Main.GBASE_NETWORK (
    ID int primary key,
    CL_CS_ID int references Classif.CL_COORDSYS (ID),
    CLT_ID_ALT int,
    GN_NAME varchar(200),
    GN_TYPE int,
    GN_KIND int,
    GN_CLASS int,
    GN_RANK int,
    GN_DENSITY varchar(100),
    GN_ERROR_XY double,
    GN_ERROR_H double,
    GN_NOTE varchar(1000),
    IS_ACTUAL tinyint(1)
);

create table Main.Orders (CLT_ID_EXECUTOR int);

create table Main.Fund_out (CLT_ID_OUT_REC int);

-- The active terms of the organizations classifier.
create view Main.OrgListView as
    select CLT_ID, CLT_NAME from Classif.CL_TERMIN where CL_ID = 1 and STATUS = 'A';

create table Admin.GEO_CLASSIF_IMPORT_INFO (
    CL_ID int,
    CLT_ID int,
    INITIAL_CODE int,
    PROCESS_ID int,
    INITIAL_DATA varchar(2000),
    CREATOR int,
    RESULT varchar(1000),
    INITIAL_ID int,
    SOURCE_FILES varchar(500)
);

-- The versions of the soil classifiers that FOD files are checked against.
insert into Classif.CL_TERMIN (CL_ID, CLT_NAME, CLT_DATA) values
    (300, 'FODSoilClassifStructVer', '<Unid>FODSoilClassifStructVer</Unid><val_nmb>1</val_nmb>'),
    (300, 'FODSoilClassifDataVer', '<Unid>FODSoilClassifDataVer</Unid><val_nmb>1</val_nmb>');

use dbo;
delimiter //

-- s with every run of spaces shrunk to one.
create function ufnDeleteInnerSpaces(s text) returns text deterministic
    return regexp_replace(s, ' {2,}', ' ')
//

-- The owner type names left out of an organization's name: the setting ExcludeOwnerTypeNames.
create function ufnGetExcludeOwnerTypeNames() returns text
    return coalesce((select ExtractValue(CLT_DATA, 'val_str[1]') from Classif.CL_TERMIN
                     where CL_ID = 7 and STATUS = 'A' and ExtractValue(CLT_DATA, 'Unid[1]') = 'ExcludeOwnerTypeNames' limit 1), '')
//

-- The subkind's active factor value ranges: "factor: min - max; ...".
create function ufnGetSubkindParamValues(ssId int) returns text
    return (select group_concat(concat(f.FT_NAME, ': ', coalesce(r.VR_MIN, ''), ' - ', coalesce(r.VR_MAX, ''))
                                order by f.FT_NAME separator '; ')
            from Classif.CL_FACTOR_TYPE_VAL_RANGE r join Classif.CL_FACTOR_TYPE f on f.FT_ID = r.FT_ID
            where r.SS_ID = ssId and r.STATUS = 'A')
//

-- 1 when both adjacent subkinds exist, differ and the new one is active.
create function ufnCheckBeforeRenameAdj(oldId int, newId int) returns int
    return oldId <> newId
        and exists (select 1 from Classif.CL_SOIL_SUBKIND_ADJ where SSA_ID = oldId)
        and exists (select 1 from Classif.CL_SOIL_SUBKIND_ADJ where SSA_ID = newId and STATUS = 'A')
//

-- Replaces the old term by the new one wherever it is used: the fields of type class|<its CL_ID> in the
-- terms of other classifiers and the columns that hold term ids; with deleteOld 1 the old term is archived.
create procedure uspRenameTermin(oldCltId int, newCltId int, deleteOld int)
begin
    declare done int default 0;
    declare oldClId int;
    declare clId int;
    declare codes text;
    declare code varchar(200);
    declare classifiers cursor for
        select CL_ID, ExtractValue(concat('<r>', CL_STRUCT, '</r>'), concat('/r/*[@type="class|', oldClId, '"]/@code'))
        from Classif.CL_TYPE where CL_STRUCT like concat('%"class|', oldClId, '"%');
    declare continue handler for not found set done = 1;

    select CL_ID into oldClId from Classif.CL_TERMIN where CLT_ID = oldCltId;
    open classifiers;
    fields: loop
        fetch classifiers into clId, codes;
        if done then leave fields; end if;
        while codes <> '' do
            set code = substring_index(codes, ' ', 1);
            set codes = trim(substring(codes, char_length(code) + 1));
            update Classif.CL_TERMIN
                set CLT_DATA = replace(CLT_DATA, concat('<', code, '>', oldCltId, '</', code, '>'), concat('<', code, '>', newCltId, '</', code, '>'))
                where CL_ID = clId;
        end while;
    end loop;
    close classifiers;

    update Classif.CL_GEO_INDEX set CLT_ID = newCltId where CLT_ID = oldCltId;
    update Classif.CL_USLOV_COLOR set CLT_CLASS_RANK = newCltId where CLT_CLASS_RANK = oldCltId;
    update Classif.CL_USLOV_COLOR set CLT_NETWORK_TYPE = newCltId where CLT_NETWORK_TYPE = oldCltId;
    update Main.GBASE_NETWORK set CLT_ID_ALT = newCltId where CLT_ID_ALT = oldCltId;
    update Main.Orders set CLT_ID_EXECUTOR = newCltId where CLT_ID_EXECUTOR = oldCltId;
    update Main.Fund_out set CLT_ID_OUT_REC = newCltId where CLT_ID_OUT_REC = oldCltId;
    if deleteOld = 1 then
        update Classif.CL_TERMIN set STATUS = 'H', DATE_ARCH = GetDate(), ARCHIVER = original_login() where CLT_ID = oldCltId;
        delete from Admin.GEO_CLASSIF_IMPORT_INFO where CLT_ID = oldCltId;
    end if;
end
//

-- Replaces an adjacent subkind by another; no column holds their ids, so with inDeleteOld 1 the old one is archived.
create procedure uspRenameAdj(inOldAdjId int, inNewAdjId int, inDeleteOld int)
begin
    if inDeleteOld = 1 then
        update Classif.CL_SOIL_SUBKIND_ADJ set STATUS = 'H' where SSA_ID = inOldAdjId;
    end if;
end
//

-- Every active subkind of the group gets an active value range of the factor.
create procedure uspInsertFactorTypeVals4SoilGroup(sgId int, ftId int)
begin
    update Classif.CL_FACTOR_TYPE_VAL_RANGE r join Classif.CL_SOIL_SUBKIND s on s.SS_ID = r.SS_ID
        set r.STATUS = 'A' where s.SG_ID = sgId and s.STATUS = 'A' and r.FT_ID = ftId;
    insert into Classif.CL_FACTOR_TYPE_VAL_RANGE (SS_ID, FT_ID)
        select s.SS_ID, ftId from Classif.CL_SOIL_SUBKIND s
        where s.SG_ID = sgId and s.STATUS = 'A'
          and not exists (select 1 from Classif.CL_FACTOR_TYPE_VAL_RANGE r where r.SS_ID = s.SS_ID and r.FT_ID = ftId);
end
//

-- Archives the factor's value ranges of the group's subkinds; the call reports the rows changed.
create procedure uspDeleteFactorTypeVals4SoilGroup(sgId int, ftId int)
begin
    update Classif.CL_FACTOR_TYPE_VAL_RANGE r join Classif.CL_SOIL_SUBKIND s on s.SS_ID = r.SS_ID
        set r.STATUS = 'H' where s.SG_ID = sgId and r.FT_ID = ftId and r.STATUS = 'A';
end
//

-- A new subkind gets a value range for every active factor of its group.
create procedure uspInsertFactorTypeVals4SoilSubkind(ssId int, sgId int)
begin
    insert into Classif.CL_FACTOR_TYPE_VAL_RANGE (SS_ID, FT_ID)
        select ssId, f.FT_ID from Classif.CL_SOIL_GROUP_FACTOR f
        where f.SG_ID = sgId and f.STATUS = 'A'
          and not exists (select 1 from Classif.CL_FACTOR_TYPE_VAL_RANGE r where r.SS_ID = ssId and r.FT_ID = f.FT_ID);
end
//

-- The soil classifiers for export: a row per table of the Soils dataset, with all its rows as XML elements
-- in the dataset's format and column order (null columns left out), then the two versions, the data
-- version raised by one.
create procedure uspGetSoilClassifiersXML()
begin
    declare done int default 0;
    declare tableName varchar(64);
    declare columnsXml text;
    declare soilTables cursor for
        select upper(table_name) from information_schema.tables where table_schema = 'classif' and upper(table_name) in
            ('CL_FACTOR_TYPE_VAL_RANGE', 'CL_FACTOR_TYPE_VALUE', 'CL_FACTOR_TYPE', 'CL_GEO_INDEX', 'CL_PATTERN', 'CL_SOIL_CLASS',
             'CL_SOIL_GROUP_FACTOR', 'CL_SOIL_GROUP_TYPE', 'CL_SOIL_GROUP', 'CL_SOIL_KIND', 'CL_SOIL_SUBKIND_ADJ',
             'CL_SOIL_SUBKIND', 'CL_TEXTURE_PATTERN', 'CL_TEXTURE', 'CL_UNIT');
    declare continue handler for not found set done = 1;

    set session group_concat_max_len = 1073741824;
    create or replace temporary table SoilXml (TABLE_NAME varchar(64), XML longtext);
    open soilTables;
    soil: loop
        fetch soilTables into tableName;
        if done then leave soil; end if;
        select group_concat(concat('if(', column_name, ' is null, '''', concat(''<', column_name, '>'', ',
                   case when data_type like '%blob' then concat('replace(to_base64(', column_name, '), char(10), '''')')
                        when data_type = 'datetime' then concat('date_format(', column_name, ', ''%Y-%m-%dT%H:%i:%s'')')
                        when data_type in ('char', 'varchar', 'text')
                            then concat('replace(replace(replace(', column_name, ', ''&'', ''&amp;''), ''<'', ''&lt;''), ''>'', ''&gt;'')')
                        else column_name end,
                   ', ''</', column_name, '>''))') order by ordinal_position separator ', ')
            into columnsXml
            from information_schema.columns where table_schema = 'classif' and upper(table_name) = tableName;
        set @query = concat('insert into SoilXml select ''', tableName, ''', group_concat(concat(''<', tableName, '>'', ',
                            columnsXml, ', ''</', tableName, '>'') separator '''') from Classif.', tableName);
        prepare statement from @query;
        execute statement;
        deallocate prepare statement;
    end loop;
    close soilTables;

    insert into SoilXml
        select 'VERSION_TABLE', group_concat(concat('<VERSION_TABLE><PARAM_NAME>', ExtractValue(CLT_DATA, 'Unid[1]'),
            '</PARAM_NAME><VER_NUM>', cast(ExtractValue(CLT_DATA, 'val_nmb[1]') as signed)
            + (ExtractValue(CLT_DATA, 'Unid[1]') = 'FODSoilClassifDataVer'), '</VER_NUM></VERSION_TABLE>') separator '')
        from Classif.CL_TERMIN where CL_ID = 300 and STATUS = 'A'
          and ExtractValue(CLT_DATA, 'Unid[1]') in ('FODSoilClassifStructVer', 'FODSoilClassifDataVer');
    select TABLE_NAME, XML from SoilXml;
    drop temporary table SoilXml;
end
//

delimiter ;
