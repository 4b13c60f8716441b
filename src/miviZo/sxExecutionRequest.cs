/*
 * Wraps a delegate and its arguments as an IAsyncResult that a worker thread runs later. Run
 * invokes the delegate and stores either its return value or its thrown exception in one field. It
 * then signals a ManualResetEvent and calls the optional callback. Abort completes the request
 * with an OperationCanceledException instead, and ReturnValue rethrows any stored exception.
 */
using System;
using System.Threading;

namespace miviZo
{
    public class sxExecutionRequest : IAsyncResult
    {
        /// <summary>
        /// Per-thread field, set to the running request for the duration of Run so the invoked
        /// delegate can find its own request.
        /// </summary>
        [ThreadStatic]
       public static sxExecutionRequest CurrentRequest;
       

        public sxExecutionRequest(Delegate m, object[] args)
        {
            this.Method = m;
            this.MethodArguments = args;
            this.manEvent = new ManualResetEvent(false);

        }

       public Delegate Method { get; set; }
       public object[] MethodArguments { get; set; } 
        public bool IsAborted { get; private set; }
       
       public AsyncCallback Callback { get; set; }
       bool isCompleted;
       

       public object Tag;
       ManualResetEvent manEvent;
       object returnParam;

        /// <summary>
        /// Resets state first so the same request can be run again. The bool it returns says
        /// whether the delegate's declared return type is non-void, not whether the call succeeded.
        /// </summary>
        public bool Run()
       {
           CurrentRequest = this;
           returnParam = null;
           isCompleted = false;
           manEvent.Reset();
           bool returnValueExists = this.Method.Method.ReturnType != typeof(void);
           try
           {
               returnParam = this.Method.DynamicInvoke(this.MethodArguments);  
           }
           catch(System.Reflection.TargetInvocationException te)
           {
               // DynamicInvoke wraps exceptions thrown by the target in TargetInvocationException,
               // so the inner exception is stored to keep the real error.
               if (te.InnerException == null)
                   returnParam=te;
               else
                   returnParam = te.InnerException;
           }
           catch (Exception ex)
           {
               returnParam = ex;
           }
           finally
           {
               // The completion flag and handle are set before the callback runs, and
               // CurrentRequest is still this request while the callback executes.
               isCompleted = true;
               manEvent.Set();
               CallCallback();
               CurrentRequest = null;
           }
           return returnValueExists;
          
       }

       void CallCallback()
       {
           if (Callback != null)
           {
              try{
               Callback(this);
              }catch{}
           }
       
       }

       public void Abort()
       {
           IsAborted = true;
           // Stores OperationCanceledException as the result, so ReturnValue and
           // ThrowExceptionIfNeeds throw it.
           this.returnParam = new OperationCanceledException();
           manEvent.Set();
           CallCallback();
       }
     
       public object ReturnValue
       {
           get
           {
              if(returnParam is Exception)
                  throw (Exception)returnParam;
              return returnParam;

           }
           set
           {

               this.returnParam=value;
           }
       
       }
       public void ThrowExceptionIfNeeds()
       {
           if(returnParam is Exception)
               throw (Exception)returnParam;
       
       }
       #region IAsyncResult Members

       /// <summary>
       /// Returns the stored result or exception, not a caller-supplied state object.
       /// </summary>
       object IAsyncResult.AsyncState
       {
           get { return this.returnParam; }
       }

       public WaitHandle AsyncWaitHandle
       {
           get { return manEvent; }
       }

       bool IAsyncResult.CompletedSynchronously
       {
           get { return false; }
       }

       public bool IsCompleted
       {
           get { return isCompleted; }
       }

       #endregion
   }

    
    public class ExecutingEventArgs : EventArgs
    { 
     internal ExecutingEventArgs(sxExecutionRequest r)
     {
         this.Request = r;
     }

        public sxExecutionRequest Request
        {
            get;
            private set;
        }
    }
}
