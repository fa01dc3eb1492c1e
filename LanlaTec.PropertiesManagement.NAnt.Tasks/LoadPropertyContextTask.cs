/*
 * NAnt task that reads a property context from a file and registers it in one of two places: at
 * the top level of the shared manager, or as a child of a context that is already loaded. The Name
 * read from the file is the key for every existence check and removal. The Mode attribute decides
 * what happens when a context with that name is already present.
 */
using System;
using System.Xml.Schema;
using NAnt.Core;
using NAnt.Core.Attributes;

namespace LanlaTec.PropertiesManagement.NAnt.Tasks {
    [TaskName("loadpropctx")]
    public class LoadPropertyContextTask :Task {
        /// <summary>
        /// When the mode attribute is omitted the default is LoadOnlyIfNotLoaded, so running the
        /// same load twice keeps the first context.
        /// </summary>
        private LoadPropertyContextTaskMode _mode = LoadPropertyContextTaskMode.LoadOnlyIfNotLoaded;
        
        #region Properties
        [TaskAttribute("filepath", Required = true)]
        [StringValidator(AllowEmpty = false)]
        public string FilePath { get; set; }

        [TaskAttribute("parentctxname")]
        public string ParentContextName { get; set; }

        [TaskAttribute("mode")]
        public LoadPropertyContextTaskMode Mode {
            get { return _mode; }
            set { _mode = value; }
        }
        #endregion

        protected override void ExecuteTask() {
            // The file is read before the parent lookup, so a bad file fails the task even when
            // the parent name is also wrong.
            var ctx = PropertyContext.Deserialize(FilePath);
            
            PropertyContext parentCtx = null;
            if(NAntPropertyContextManager.Logger.IsDebugEnabled)
                NAntPropertyContextManager.Logger.DebugFormat("Loading property context file \"{0}\"...", FilePath);

            // An empty or missing parentctxname sends the context to the manager's top level. A
            // parent name that is not registered stops the task with ArgumentException.
            if(!string.IsNullOrEmpty(ParentContextName)) {
                if(!NAntPropertyContextManager.Instance.HasContext(ParentContextName))
                    throw new ArgumentException(
                        string.Format("The parent context \"{0}\" was not found!", ParentContextName));

                parentCtx = NAntPropertyContextManager.Instance.GetContext(ParentContextName);
            }

            string ctxName = ctx.Name;

            // Example with a context named "dev" already present: LoadOnlyIfNotLoaded keeps the
            // old "dev" and discards the new one. Load calls AddContext without checking, so any
            // duplicate is left to the manager or the parent. Reload removes the old "dev" and
            // then adds the new one.
            switch(Mode) {
                case LoadPropertyContextTaskMode.LoadOnlyIfNotLoaded:
                    if(parentCtx == null) {
                        if(!NAntPropertyContextManager.Instance.HasContext(ctxName))
                            NAntPropertyContextManager.Instance.AddContext(ctx);
                    } else if(!parentCtx.HasChildContext(ctxName))
                        parentCtx.AddChildContext(ctx);
                    break;

                case LoadPropertyContextTaskMode.Load:
                    if(parentCtx == null)
                        NAntPropertyContextManager.Instance.AddContext(ctx);
                    else
                        parentCtx.AddChildContext(ctx);
                    break;

                case LoadPropertyContextTaskMode.Reload:
                    if(parentCtx == null) {
                        if(NAntPropertyContextManager.Instance.HasContext(ctxName))
                            NAntPropertyContextManager.Instance.RemoveContext(ctxName);

                        NAntPropertyContextManager.Instance.AddContext(ctx);
                    } else {
                        if(parentCtx.HasChildContext(ctxName))
                            parentCtx.RemoveChildContext(ctxName);

                        parentCtx.AddChildContext(ctx);
                    }
                    break;

                // Reached only for values that are not one of the three defined members.
                default:
                    throw new NotSupportedException(string.Format("The \"{0}\" Mode its not supported!", Mode));
            }
        }
    }
}
