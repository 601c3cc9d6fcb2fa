/*
 * Declares one method that returns a Status for any type that implements it.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		Status getStatus();
	}
}
