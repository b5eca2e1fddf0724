/*
 * Describes one music track: its cue name, whether Music keeps it playing when nothing else is
 * wanted (mood), and whether it cuts in at full volume without waiting for a fade (alwaysStart).
 */
namespace ProjectTower.audio
{
	public class Track
	{
		public string name;
		public bool mood;
		public bool alwaysStart;

		public Track(string name, bool mood, bool alwaysStart)
		{
			this.name = name;
			this.mood = mood;
			this.alwaysStart = alwaysStart;
		}
	}
}
