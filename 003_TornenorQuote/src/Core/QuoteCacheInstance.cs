/*
 * Holds the in-memory security catalogue shared by the quote views: every security indexed by
 * Code, the same securities grouped by CodeType as both a List and a LinkedList, and an optional
 * caller-supplied linked list that takes priority over the grouped ones. One shared instance comes
 * from Instance(). Loading means calling ClearInitSecurities and then AddInitSecurities once per
 * security; GetSecurity and GetLinkedList read what was loaded.
 */
using System.Collections.Generic;
using Tornenor.Base.Common;

namespace Tornenor.Quote.Core
{
	public class QuoteCacheInstance
	{
		public Security CurSecurity {get;set;}	
		
		
		public LinkedList<Security> LinkedSecuritues {get;private set;}
		
		public Dictionary<ushort,List<Security>> InitSecurities {get;set;}
		
		public Dictionary<ushort,LinkedList<Security>>  InitLinkedSecurities {get;set;}
		
		public Dictionary<string,Security> AllSecurities {get;set;}

		

		private static QuoteCacheInstance _instance = null;
		private static readonly object Locked = new object();
		public static QuoteCacheInstance Instance()
		{
			if(_instance == null)
			{
				lock(Locked)
				{
					if(_instance == null)
					{
						_instance = new QuoteCacheInstance();
					}
				}
			}
			
			return _instance;
		}
		
		private QuoteCacheInstance()
		{			
			InitSecurities = new Dictionary<ushort,List<Security>>();
			InitLinkedSecurities = new Dictionary<ushort,LinkedList<Security>>();
			LinkedSecuritues = new LinkedList<Security>();
			AllSecurities = new Dictionary<string,Security>();
		}
		
		
	 	public void ClearInitSecurities()
		{
			InitSecurities.Clear();
			InitLinkedSecurities.Clear();
			AllSecurities.Clear();
		}
		
		public void AddInitSecurities(Security security)
		{
			// Appends to the list and linked list of the security's CodeType, then indexes it by
			// Code; AllSecurities.Add throws for a Code already present, after the per-type
			// appends have run.
			if(InitSecurities.ContainsKey(security.CodeType))
			{
					InitSecurities[security.CodeType].Add(security);
					InitLinkedSecurities[security.CodeType].AddLast(security);
				
					
					AllSecurities.Add(security.Code, security);
			}
			else
			{
				List<Security> securities = new List<Security>(){security};
				InitSecurities.Add(security.CodeType,securities);
				
				LinkedList<Security> linkedList = new LinkedList<Security>();
				linkedList.AddLast(security);
				InitLinkedSecurities.Add(security.CodeType,linkedList);			
				
				AllSecurities.Add(security.Code, security);	
				
			}
		}
		
		public void AddLinkedSecurityList(List<Security> securityList)
		{
			// Null or empty input leaves the override list empty, so GetLinkedList falls back to
			// the per-type lists.
			if(securityList == null || securityList.Count ==0)
			{
				LinkedSecuritues.Clear();
				return;	
			}
			LinkedSecuritues.Clear();
			foreach(Security security in securityList)
			{
				LinkedSecuritues.AddLast(security);
			}
			
		}
		
		public void ClearLinkedSecurityList()
		{
			LinkedSecuritues.Clear();
		}

        public bool HasLinkedList()
        {
            if (LinkedSecuritues == null || LinkedSecuritues.Count == 0)
            {
                return false;
            }
            else
            { return true; }
        }

		/// <summary>
		/// Example: with an override list set, every codeType returns it; with none, codeType 5
		/// returns the linked list loaded for type 5, or the empty override list if no type-5
		/// security was loaded.
		/// </summary>
		public LinkedList<Security> GetLinkedList(ushort codeType)
		{
			if (HasLinkedList())
			{
				return LinkedSecuritues;
			}
			else
			{
				if (InitLinkedSecurities.ContainsKey(codeType))
				{
					return InitLinkedSecurities[codeType];
				}
				else
				{
					return LinkedSecuritues;
				}
			}			
		}
		
		public Security GetSecurity(string key)
		{
			// Unknown codes return null rather than throwing, which GetPortfolioSecurity relies on
			// to skip them.
			if(AllSecurities.ContainsKey(key))
			{
				return AllSecurities[key];
			}
			return null;
		}
	}
}
