/*
 * Names the two display formats of a value picker: general and time.
 */
namespace PocketTimeCard
{
	public enum ValuePickerFormat { General, Time }
}
