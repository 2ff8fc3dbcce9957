namespace PelteLin.NET
{
    public struct PelteLinConstants
{
    // Query-State
    public const int QRY_NEW = 0; // new from OnLine
    public const int QRY_INIT = 1; // called selectionOpen
    public const int QRY_FREE = 2; // freed by selectionClose
    public const int QRY_USED = 4; // occupied - update, delete, insert

    // objectstate
    public const int OS_NEW = 1; // new recored - not deleted / updated!
    public const int OS_NORM = 0; // nothing happened since last write to db
    public const int OS_DELETE = 2; // oject is to be deleted, but still in memory - maybe used for unread objects
    public const int OS_DELETED = 4; // object has been deleted, also delees in db - for this object

    // infostate
    public const int INFO_EFGD_FAILED= -107;
    public const int INFO_EFOD_FAILED = -106;
    public const int INFO_READ_FAILED = -105;
    public const int INFO_INSERT_FAILED = -104;
    public const int INFO_UPDATE_FAILED = -103;
    public const int INFO_DELETE_FAILED = -102;
    public const int INFO_INTERNAL_ERROR = -101;

    public const int INFO_NOINFO = 0;
    public const int INFO_NOCONFLICT = 100;
    public const int INFO_RECORD_WAS_DELETED = 101;
    public const int INFO_OTHERUSER_HAS_DATALOSS_DUE_TS = 102;
    public const int INFO_DATALOSS_DUE_TS = 103;
    public const int INFO_OTHERUSER_HAS_DATALOSS_DUE_USER_PRIORITY = 104;
    public const int INFO_DATALOSS_DUE_USER_PRIORITY = 105;
    public const int INFO_OTHERUSER_HAS_DATALOSS_DUE_LOSTUPDATE_POLICY = 106;
    public const int INFO_DATALOSS_DUE_LOSTUPDATE_POLICY = 107;
    public const int INFO_READ_SUCCEEDED = 108;
    public const int INFO_INSERT_SUCCEEDED = 109;
    public const int INFO_UPDATE_SUCCEEDED = 110;
    public const int INFO_DELETE_SUCCEEDED = 111;
	
	// constants for Fieldtype
	public const int FT_UNKNOWN= 0;
	public const int FT_DATABASE= 1;
	public const int FT_DBKEY= 2;
	public const int FT_DBKEYID=4;
	public const int FT_ADD=8;
	public const int FT_DYNAMIC=16;
	public const int FT_DBIFEXISTS= 32;
	
	//
	// constants for column data types
	//
	public const int BIGINT=20;
	public const int INTEGER = 3;
	public const int SMALLINT = 2;
	public const int TINYINT= 16;
	public const int CHAR= 129;
	public const int VARCHAR= 200;
	public const int LONGVARCHAR= 201;
	public const int BOOLEAN= 11;
	public const int FLOAT= 4;
	public const int DOUBLE= 5;
	public const int NUMERIC= 131;
	public const int DATE= 133;
	public const int TIME= 134;
	public const int TIMESTAMP= 135;
	public const int OTHER= 13;
	
	
	//
	// Constants for foreigt-key-action-types
	//
	public const int FKTOVERWRITE=0;
	public const int FKTIGNORE=1;
	public const int FKTSUM=2;
	public const int FKTSUB=3;
	public const int FKTMULT=4;
	public const int FKTDIV=5;
	
	
	/// <summary>
	/// Delimiter string
	/// </summary>
	public const string SWDELIMETER= "@@";

    public const bool NOTNULL = false;
    public const bool NULLOK = true;

    public const int MINSJQUERIES = 20;
    public const int MAXSJQUERIES = 100;
	
	
	/// <summary>
	/// database mode constants
	/// </summary>
	
	public const int MODE_MSSQL= 1 ;
	public const int MODE_OLEDB= 2 ; 


    
}
}
