/*
 * Holds an array of AgTyphoon records under one typhoons field.
 */
namespace Data
{
	using Model;

	public class Ag
	{
		public AgTyphoon[] typhoons;
	}
}
