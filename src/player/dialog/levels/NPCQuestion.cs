using DialogEdit.dialog;

namespace ProjectTower.player.dialog.levels
{
    /// <summary>
    /// Lists the options of an NPC dialog node; picking one hands its English text to
    /// NPCDialogCatalog.QuestionSelect, which moves the dialog to the option's node.
    /// </summary>
    public class NPCQuestion : DialogMenuLevel
    {
        NodeOption[] option;

        public NPCQuestion()
        {
            showTitle = false;
            item = new DialogMenuItem[0];
        }

        public void Init(string name, NodeOption[] option, Player p)
        {
            this.option = option;
            item = new DialogMenuItem[option.Length];
            for (int i = 0; i < option.Length; i++)
            {
                // A language with no text of its own shows the English text.
                string localStr = option[i].text[Game1.language];
                item[i] = new DialogMenuItem(i, option[i].text[0], localStr != "" ? localStr : null, p);
            }
        }

        public override void Select(Player p)
        {
            NPCDialogCatalog.QuestionSelect(p, option[selected].text[0]);
        }
    }
}
