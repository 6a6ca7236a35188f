using System;
using System.Reflection;
using PelteLin.NET;

namespace LpWeb
{
  /// <summary>
  /// This is one tblToAcknowledge row. Its fields are read through getFieldByName.
  /// </summary>
  public class ToAcknowledge : PelteLinObject
  {
    private static log4net.ILog log = log4net.LogManager.GetLogger
    (MethodBase.GetCurrentMethod().DeclaringType);

    /**
     * Default constructor
     */
    public ToAcknowledge() : base()
    {
      InitBlock();
    }

    /**
     * Initialize
     */
    private void InitBlock()
    {
    }

    /**
     * does the rollback when unacknowledged requests occur 
     * @param dbp 
     * @return int
     */
    public int doRollback(SJDBProperty dbp)
    {      
      //Actions for Request Types, hardcoded..        
      // 1 -> GetNewActivation                         => delete Activation / Request ( state = 2); HResult = 101
      // 2 -> LockApplication                          => Subtract Tries, Set State = 2; HResult = 101;
      // 3 -> RefreshActivation                        => delete Activation / Request ( state = 2); Request Result = 102
      // 4 -> RefreshDemo                              => Request or History ( state =  2, Result = 102)
      // 5 -> ExternalActivation                       => add Tries to Activation; set History State to 1
      // 6 -> RegisterRequest for Unlocking            => Result = 103 (no rollback needed)
      // 7 -> ActivationRequest                        => doesnt have Activation (state = 2) ; History Result = 101 
      int ErrorCode = (int)LpWebErrorCodes.LPW_ERR_Success;

      try
      {
        // AckType holds a RequestType value. Any other value matches no case, does nothing and
        // still returns success.
        int type = getFieldByName("AckType").AsInteger;

        switch(type)
        {
          // In this case and GetNewActivation, the history row is unlinked from the activation
          // before the activation is deleted, so the history row does not keep an id pointing at a
          // deleted row.
          case (int)RequestType.RefreshActivation :
            dbp.execQuery("update tblHistory set Active = "+
              (int)HResultState.notactiv+", idxWASActivation = NULL, result = "+
              102+" where idHistory = "+
              getFieldByName("idxHistory").AsInteger);
            
            dbp.execQuery("delete from tblWASActivation where idWASActivation = "+
              getFieldByName("idxWASActivation").AsInteger);
            break;
          case (int)RequestType.RefreshDemo :

            dbp.execQuery("update tblHistory set Active = "+
              (int)HResultState.notactiv+", result = "+
              102+" where idHistory = "+
              getFieldByName("idxHistory").AsInteger);
            break;
          case (int)RequestType.ExternalActivation :
            dbp.execQuery("update tblHistory set Active = "+
              (int)HResultState.activ+"  where idHistory = "+
              getFieldByName("idxHistory").AsInteger);  

            // The ExternalActivation rollback gives back a try, while the LockApplication rollback
            // takes one away.
            dbp.execQuery("update tblWASActivation set Tries = (Tries +1) where idWASActivation = "+
              getFieldByName("idxWASActivation").AsInteger);  
            break;
          case (int)RequestType.LockApplication:
      
            dbp.execQuery("update tblHistory set Active = "+
              (int)HResultState.notactiv+", result = "+
              101+" where idHistory = "+
              getFieldByName("idxHistory").AsInteger);

            dbp.execQuery("update tblWASActivation set Tries = (Tries -1) where idWASActivation = "+
              getFieldByName("idxWASActivation").AsInteger+
              " and Tries > 0"); // Drop tries
            break;

          case (int)RequestType.GetNewActivation:
            dbp.execQuery("update tblHistory set Active = "+
              (int)HResultState.notactiv+", idxWASActivation = NULL, result = "+
              101+" where idHistory = "+
              getFieldByName("idxHistory").AsInteger);

            dbp.execQuery("delete from  tblWASActivation where idWASActivation = "+
              getFieldByName("idxWASActivation").AsInteger);
            break;
          // RegisterRequest only records the acknowledged result. It leaves Active and the
          // activation as they are.
          case (int)RequestType.RegisterRequest:
            dbp.execQuery("update tblHistory set result = "+
              (int)LpWebErrorCodes.LPW_ERR_RR_Success_ACK+"  where idHistory = "+
              getFieldByName("idxHistory").AsInteger);
            break;
          case (int)RequestType.ActivationRequest:
            dbp.execQuery("update tblHistory set Active = "+
              (int)HResultState.notactiv+", result = "+
              101+" where idHistory = "+
              getFieldByName("idxHistory").AsInteger);
            break;
        }
      }
      catch(Exception e)
      {
        log.Error("doRollback failed", e);
        // The statements in a case are not in one transaction, so a failure after the first query
        // leaves the history update applied.
        ErrorCode = (int)LpWebErrorCodes.LPW_ERR_Database;
      }
      
      return ErrorCode;
    }

    /**
     * deletes a toAcknowledge object from the database
     * @param dbp 
     * @return int
     */
    public int removeMe(SJDBProperty dbp)
    {
      int ErrorCode = (int)LpWebErrorCodes.LPW_ERR_Success;

      try
      {
        dbp.execQuery("delete from tblToAcknowledge where idToAcknowledge = "+
          getFieldByName("idToAcknowledge").AsInteger);  

        // STATE_DELETED is set only after the delete succeeded. On failure the object keeps its previous
        // state.
        State = STATE_DELETED;
      }
      catch(Exception e)
      {
        log.Error("doRollback failed", e);
        ErrorCode = (int)LpWebErrorCodes.LPW_ERR_Database;
      }

      return ErrorCode;
    }
  }
}
