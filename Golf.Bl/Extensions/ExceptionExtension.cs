/*
 * Turns an exception into display text. Warnings, user exceptions and COM-port errors give only
 * their message; an AggregateException gives each inner exception's text, recursively, one per
 * line; anything else gives full ToString with stack trace.
 */
using System;
using System.ComponentModel;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Extensions;

namespace Golf.Bl.Extensions
{
    public static class ExceptionExtension
    {
        public static string ExceptionToString(this Exception exception)
        {
            if(exception is WarningException || exception is UserException || exception.IsComPort())
                return exception.Message;

            var aggEx = exception as AggregateException;
            if (aggEx != null)
            {
                var message = "";
                var isFirst = true;
                foreach (var ex in aggEx.InnerExceptions)
                {
                    if (isFirst)
                        isFirst = false;
                    else
                        message += "\r\n";

                    // Recursion flattens nested aggregates; an aggregate with no inners yields an
                    // empty string.
                    message += ex.ExceptionToString();
                }
                return message;
            }

            return exception.ToString();
        }
    }
}
