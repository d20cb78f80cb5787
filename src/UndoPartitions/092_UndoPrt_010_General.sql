-- Undo-partitioning objects: the first date to keep of each partitioned table.
-- It can be run again: the table is made once, and dates already stored are kept.
if object_id('dbo.DBM_Partition_undo_FirstDateToKeep') is null
	create table dbo.DBM_Partition_undo_FirstDateToKeep
	(
		PTableName      nvarchar(128) not null primary key,
		FirstDateToKeep datetime      null
	)
GO
insert into dbo.DBM_Partition_undo_FirstDateToKeep (PTableName)
select t.PTableName
  from (select N'SnmpMibData_New' as PTableName union all select N'SnmpTrap_Prt'
        union all select N'SnmpTrapVarBindingData_Prt' union all select N'SyslogData_New'
        union all select N'WindowsEvent_Prt') t
 where not exists (select 1 from dbo.DBM_Partition_undo_FirstDateToKeep c where c.PTableName = t.PTableName)
GO
