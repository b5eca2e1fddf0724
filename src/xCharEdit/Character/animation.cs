namespace xCharEdit.Character {
	/// <summary>
	/// One animation: a name and its keyframes.
	/// </summary>
	public class Animation {
		public string name;
		public KeyFrame[] keyFrame;

		/// <summary>
		/// name starts empty rather than null, but keyFrame stays null until assigned.
		/// </summary>
		public Animation() {
			name = "";
		}
	}
}
