/*
 * Contract for any operation result that exposes its outcome as a Status.
 */
using UnityEngine;

namespace Com.Google.Android.Gms.Common.Api{
	public interface Result{
		Status getStatus();
	}
}
