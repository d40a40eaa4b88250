/*
 * Stores one access-control entry that links a user or group to a domain and keeps two permission
 * bit masks, one for owners and one for everyone else, plus SuperAdmin and everyOne flags. Each
 * SecureOperation constant is a bit number: readbit and setbit map it onto a BitVector32 mask,
 * GetO and SetO choose the owner or general mask, and the named Get/Set pairs just pass their
 * operation. GetStandardMask produces preset masks by role.
 */
using System;
using System.Collections.Specialized;

namespace ODBCSaver
{
	/// <summary>
	/// Sumary for Record.
	/// </summary>
	public class SecurityRecord:DataSaver
    {
        public SecurityRecord(Connection conn,Type myType)
            : base(conn, myType)
        {
        }
        public SecurityRecord(Connection conn, Type myType,string id)
            : base(conn, myType,id)
        {
        }
        public SecurityRecord(Connection conn)
            : base(conn, typeof(SecurityRecord))
        {
        }
        public SecurityRecord(Connection conn,string id)
            : base(conn, typeof(SecurityRecord),id)
        {
        }

        /// <summary>
        /// Shows the user's name when a user is set, otherwise the group's name, falling back to
        /// the base text when neither is set.
        /// </summary>
        public override string ToString()
        {
            if (User != null)
                return User._Name;
            else
                if (Group != null)
                    return Group._Name;
                else
                    return base.ToString();
        }
        
		/// <summary>
		/// Each property reads and writes a stored value through GetProperty/SetProperty under the
		/// property's own name; getters cast that value to the declared type.
		/// </summary>
		public SecurityDomain Domain
		{
			get{return (SecurityDomain)GetProperty("Domain");}
			set{ SetProperty("Domain",value);}
		}
public SecurityGroup Group
		{
			get{return (SecurityGroup)GetProperty("Group");}
			set{ SetProperty("Group",value);}
		}
public SecurityUser User
		{
			get{return (SecurityUser)GetProperty("User");}
			set{ SetProperty("User",value);}
		}
public int OwnerMask
		{
			get{return (int)GetProperty("OwnerMask");}
			set{ SetProperty("OwnerMask",value);}
		}
public int Mask
		{
			get{return (int)GetProperty("Mask");}
			set{ SetProperty("Mask",value);}
		}
public bool SuperAdmin
		{
			get{return (bool)GetProperty("SuperAdmin");}
			set{ SetProperty("SuperAdmin",value);}
		}
public bool everyOne
		{
			get{return (bool)GetProperty("everyOne");}
			set{ SetProperty("everyOne",value);}
		}
		/// <summary>
		/// CreateMask() yields bit 0 (value 1) and each CreateMask(previous) moves one bit left, so
		/// bitNumber 3 gives mask 8; readbit(10,3) is true because 10 is binary 1010.
		/// </summary>
		public static bool readbit(int v,int bitNumber)
		{
			BitVector32 bits=new BitVector32(v);
			int mask=BitVector32.CreateMask();
			for(int i=0;i<bitNumber;i++)
				mask=BitVector32.CreateMask(mask);
			return bits[mask];
		}
		/// <summary>
		/// Builds the same mask as readbit, then sets or clears that bit and returns the new
		/// integer; setbit(0,2,true) gives 4 and setbit(5,0,false) gives 4.
		/// </summary>
		public static int setbit(int v,int bitNumber, bool val)
		{
			BitVector32 bits=new BitVector32(v);
			int mask=BitVector32.CreateMask();
			for(int i=0;i<bitNumber;i++)
				mask=BitVector32.CreateMask(mask);
			bits[mask]=val;
			return bits.Data;
		}
		/// <summary>
		/// Lists bits 31 down to 0 as the words "True" or "False", with a space after bits 28, 24
		/// and so on down to 0, for inspecting a mask.
		/// </summary>
		public static string debug(int var)
		{
			string returnString="";
			for(int i=31;i>=0;i--)
			{
				returnString+=readbit(var,i);
				if(i%4==0)returnString+=" ";
			}//for
			return returnString;
		}//debug(int var)

		/// <summary>
		/// SuperAdmin grants every operation without looking at either mask; otherwise the owner
		/// mask is read when ownerBoolean is true and the general mask when it is false.
		/// </summary>
		public bool GetO(bool ownerBoolean,int operation)
		{
			if(SuperAdmin)
				return true;
			int mask=this.Mask;
			if(ownerBoolean)mask = this.OwnerMask;
			return readbit(mask,operation);
		}
		/// <summary>
		/// Read-modify-write of the chosen mask: only the one bit changes, and the result goes back
		/// through the same property it came from.
		/// </summary>
		public void SetO(bool ownerBoolean,int operation,bool val)
		{
			int mask=this.Mask;
			if(ownerBoolean)mask = this.OwnerMask;
			mask=setbit(mask,operation,val);
			if(ownerBoolean)this.OwnerMask = mask;else this.Mask = mask;
		}

		public bool   GetWrite(bool ownerBoolean){return GetO(ownerBoolean,SecureOperation.OPERATION_WRITE);}
		public bool   GetRead(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_READ);}
		public bool   GetModify(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_MODIFY);}
		public bool   GetExecute(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_EXECUTE);}
		public bool   GetFullControl(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_FULLCONTROL);}
		public bool   GetCreate(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_CREATE);}
		public bool   GetDelete(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_DELETE);}
		public bool   GetRights(bool ownerBoolean) {return GetO(ownerBoolean,SecureOperation.OPERATION_ACCESSRIGHTS);}


		//Set Methods
		public void   SetWrite(bool ownerBoolean,bool val){SetO(ownerBoolean,SecureOperation.OPERATION_WRITE,val);}
		public void   SetRead(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_READ,val);}
		public void   SetModify(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_MODIFY,val);}
		public void   SetExecute(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_EXECUTE,val);}
		public void   SetFullControl(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_FULLCONTROL,val);}
		public void   SetCreate(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_CREATE,val);}
		public void   SetDelete(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_DELETE,val);}
		public void   SetRights(bool ownerBoolean,bool val) {SetO(ownerBoolean,SecureOperation.OPERATION_ACCESSRIGHTS,val);}



		/// <summary>
		/// Preset masks by role: with admin set, all eight operations including access rights and
		/// full control; owner together with user gets read, write, modify, create, delete and
		/// execute; any other combination gets read only. Example: GetStandardMask(true,false,true)
		/// sets six bits and returns them as one integer.
		/// </summary>
		public static int GetStandardMask(bool ownner,bool admin,bool user)
		{
			int mask=0;
			if(!ownner && !user && !admin)
			{
				return setbit(mask,SecureOperation.OPERATION_READ,true);
			}
			else if(ownner && !user && !admin)
			{
				mask=setbit(mask,SecureOperation.OPERATION_READ,true);
				return mask;
			}
			else if(!ownner && user!=false && !admin)
			{
				return setbit(mask,SecureOperation.OPERATION_READ,true);
			}
			else if(ownner && user!=false && !admin)
			{
				mask=setbit(mask,SecureOperation.OPERATION_READ,true);
				mask=setbit(mask,SecureOperation.OPERATION_WRITE,true);
				mask=setbit(mask,SecureOperation.OPERATION_MODIFY,true);
				mask=setbit(mask,SecureOperation.OPERATION_CREATE,true);
				mask=setbit(mask,SecureOperation.OPERATION_DELETE,true);
				mask=setbit(mask,SecureOperation.OPERATION_EXECUTE,true);
				return mask;
			}
			else if(admin)
			{
				mask=setbit(mask,SecureOperation.OPERATION_READ,true);
				mask=setbit(mask,SecureOperation.OPERATION_WRITE,true);
				mask=setbit(mask,SecureOperation.OPERATION_MODIFY,true);
				mask=setbit(mask,SecureOperation.OPERATION_CREATE,true);
				mask=setbit(mask,SecureOperation.OPERATION_DELETE,true);
				mask=setbit(mask,SecureOperation.OPERATION_EXECUTE,true);
				mask=setbit(mask,SecureOperation.OPERATION_ACCESSRIGHTS,true);
				mask=setbit(mask,SecureOperation.OPERATION_FULLCONTROL,true);
				return mask;
			}
			return 0;
		}
	}//class
}//namespace
