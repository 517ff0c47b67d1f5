using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;

using IxbeRo.Domain;
using IxbeRo.Database;
using IxbeRo.Mappers;

using PelvoFen.Domain;
using PelvoFen.Domain.TableStructures;

namespace PelvoFen.Repositories
{
	public class VehicleRepository
	{
		private readonly Connection _connection;
		private readonly DataRowVechicleToPolicyMapper _mapper;
		private readonly ILogger _logger;

		public VehicleRepository (Connection connection, DataRowVechicleToPolicyMapper mapper, ILogger logger)
		{
			_connection = connection;
			_mapper = mapper;
			_logger = logger;
		}

		/// <summary>
		/// DLP is the latest SRO-N or SRO-P transaction date for the policy. PendingAmount is the
		/// sum of those amounts, or 0 when there are none.
		/// </summary>
		private String BaseQuery()
		{
			var builder = new StringBuilder ();
			builder.AppendFormat (@"Select   
                        v.DebitNumber as AgentNumber, v.*, 
                        c.FirstName, c.Paternal, c.Telephone1 	                                                
                        , (SELECT COALESCE(Max(TransDate), null) From OtherBusiness t WHERE t.CollectionType IN ('SRO-N', 'SRO-P') AND  t.PolicyNumber = v.PolicyNumber) AS DLP
                        , (SELECT COALESCE(SUM(Amount), 0) From OtherBusiness t WHERE t.CollectionType IN ('SRO-N', 'SRO-P') AND  t.PolicyNumber = v.PolicyNumber) AS PendingAmount
                    FROM {0} v    
	                    INNER JOIN {1} c ON v.ClientId = c.Id",
				VehiclesTable.TableName,
				"Client");
			return builder.ToString ();
		}
			
		public IEnumerable<Policy> GetPoliciesFor(Page page)
		{
			var list = new List<Policy> ();
			// Only active ('A') vehicles on the page are returned. The parameter is created as
			// "@pageID" while the query uses @pageId.
			var query = String.Format ("{0} where V.PageID=@pageId AND v.Status = 'A'", BaseQuery ());
			foreach (DataRow data in _connection.GetData (query, Connection.CreateParameter( "@pageID", page.PageID)).Rows)
			{
				var policy = _mapper.MapFrom (data);
				list.Add (policy);
			}
			return list;
		}
	}
}
