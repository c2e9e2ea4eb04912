/*
 * Holds shared UI state (preview text, chosen variants, and sidebar and theme flags) in one
 * singleton. It saves that state as JSON under the "Preferences" local storage key, and components
 * can subscribe to OnChange, which NotifyStateChanged raises.
 */
using Blazored.LocalStorage;
using Newtonsoft.Json;

namespace BrasaFen.Services
{
    public class Data
    {
        public Dictionary<string, List<string>> SelectedVariants = new Dictionary<string, List<string>>();

        public string CurrText = "The quick brown fox jumps over the lazy dog.";
        public bool SidebarOpen;

        public bool IsDarkMode = false;

        public void UpdatePreferences(ISyncLocalStorageService localStorage)
        {
            // Serializes the whole object, so SidebarOpen is written too, though
            // RestorePreferences does not read it back.
            localStorage.SetItem("Preferences", JsonConvert.SerializeObject(this));
        }

        public void RestorePreferences(ISyncLocalStorageService localStorage)
        {
            string result = localStorage.GetItem<string>("Preferences");

            // A missing or blank entry leaves the defaults in place, such as the sample sentence
            // and light mode.
            if (!string.IsNullOrWhiteSpace(result))
            {
                Data? savedData = JsonConvert.DeserializeObject<Data>(result);

                this.CurrText = savedData.CurrText;
                this.SelectedVariants = savedData.SelectedVariants;
                this.IsDarkMode = savedData.IsDarkMode;
            }
        }

        public event Action OnChange;

        public void NotifyStateChanged()
        {
            if (OnChange is not null)
            {
                OnChange();
            }
        }
    }
}
