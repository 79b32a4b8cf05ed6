using System.Windows.Forms;

namespace MiraTec.StandaloneBuilder
{
    class StandaloneBuilderManager
    {
        // Le delegate permettant d'effectuer un changement de contexte
        private delegate void StandaloneBuilderDelegate();

        // La fenêtre parent, utilisée pour le changement de contexte
        public static Form parentForm { get; set; }

        // Le gestionnaire de la BD pour initialiser la fenêtre d'édition
        DatabaseHelper dbHelper;

        // Constructeur. Il prend le gestionnaire de la base de données en entrée afin de l'afficher dans le Standalone Builder montré
        public StandaloneBuilderManager(DatabaseHelper db)
        {
            this.dbHelper = db;
        }

        // Affiche le Standalone Builder
        public void Show()
        {
            // Show can be called from any thread; the dialog must open on the thread that owns
            // parentForm.
            if (parentForm.InvokeRequired)
            {
                StandaloneBuilderDelegate delegateCall = new StandaloneBuilderDelegate(this.ShowStandaloneBuilder);
                // Invoke blocks the caller until the modal dialog is closed.
                parentForm.Invoke(delegateCall);
            }
            else
            {
                this.ShowStandaloneBuilder();
            }
        }

        // Affiche la fenêtre du Standalone Builder
        private void ShowStandaloneBuilder()
        {
            // parentForm must be set before the first call, or Show throws.
            using (StandaloneBuilder newStandaloneBuilder = new StandaloneBuilder(this.dbHelper))
            {
                newStandaloneBuilder.ShowDialog(parentForm);
            }
        }
    }
}
