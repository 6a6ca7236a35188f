/*
 * Maps tblToAcknowledge rows to ToAcknowledge objects: WSWorker.process stores one row per
 * successful answer, and Acknowledge loads it by id to roll it back or remove it.
 */
using System;
using System.Collections;

using PelteLin.NET;

namespace LpWeb
{
	/// <summary>
	/// The answers of tblToAcknowledge that wait for the client's Acknowledge.
	/// </summary>
	public class ToAcknowledges : PelteLinCollection
	{
		public ToAcknowledges() : base("tblToAcknowledge", "idToAcknowledge", new ArrayList {
			new SWDataFieldDef("idToAcknowledge", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("AckType", SWDataFieldDef.INTEGER, 0, false),
			new SWDataFieldDef("idxHistory", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("idxWASActivation", SWDataFieldDef.INTEGER),
			new SWDataFieldDef("idxWASRequest", SWDataFieldDef.INTEGER) })
		{
		}

		protected override PelteLinObject newObject()
		{
			// Loaded rows become ToAcknowledge, so Acknowledge can cast acks[0] to it.
			return new ToAcknowledge();
		}
	}
}
