using System.Collections.Generic;
using LanlaTec.Common.Collections;

namespace LanlaTec.PropertiesManagement
{
    public static class IPropertyContextExtensions
    {
        public static string GetFullName(this IPropertyContext ctx)
        {
            ctx.Validate();

            string result;

            //we only go through the pains of composing the full name via all the parents if we really need to, for performance reasons...
            if (ctx.ParentContext != null)
            {
                var ctxFullName = new List<string>();

                for(var currentCtx = ctx; currentCtx != null; currentCtx = currentCtx.ParentContext)
                {
                    ctxFullName.Add(currentCtx.Name);
                }

                ctxFullName.Reverse();
                result = ctxFullName.ToDelimitedString(@"\");

            }

            else
            {
                result = ctx.Name;
            }

            return result;
        }

        public static IPropertyContext GetContext(this IPropertyContext ctx, string ctxLocator)
        {
            if (ctx == null) throw new System.ArgumentNullException("ctx");

            return ctx.GetContext(ctxLocator, PropertyNotFoundAction.ThrowError);
        }
    }
}
