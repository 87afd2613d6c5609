/*
 * Exception carrying the service's ErrorInformation and HTTP status, which callers switch on. The
 * parameterless constructor sets an empty ErrorInformation and OK; the message-only constructors
 * leave Error null and the status at zero.
 */
using System;
using System.Net;
using ValroNix.Api.ServiceContract.Portable.Common.Info;

namespace ValroNix.Core
{
	public class WebServiceException : Exception
	{
		public WebServiceException()
			:base()
		{
			Error = new ErrorInformation();
			HttpStatusCode = HttpStatusCode.OK;
		}

		public WebServiceException(string message, ErrorInformation error, HttpStatusCode httpStatusCode)
			: base(message)
		{
			Error = error;
			HttpStatusCode = httpStatusCode;
		}

		public WebServiceException(string message)
			:base(message)
		{
		}

		public WebServiceException(string message, Exception inner)
			: base(message,inner)
		{
		}

		public ErrorInformation Error { get; set; }
		public HttpStatusCode HttpStatusCode { get; set; }

	}
}
