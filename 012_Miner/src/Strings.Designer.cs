#pragma warning disable 1591

namespace Miner {
    
    
    /// <summary>
    ///   Класс ресурса со строгим управлением для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан, в результате создания
    // средствами StronglyTypedResourceBuilder
    // класса через такие средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Miner.Properties.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим управлением.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на About.
        /// </summary>
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неправильный логин или пароль.
        /// </summary>
        public static string AuthError {
            get {
                return ResourceManager.GetString("AuthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кредит: {0} UTRX.
        /// </summary>
        public static string BalanceCreditsFormatString {
            get {
                return ResourceManager.GetString("BalanceCreditsFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Можно вывести: {0} BTC.
        /// </summary>
        public static string BalanceWithdrawableFormatString {
            get {
                return ResourceManager.GetString("BalanceWithdrawableFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Бета.
        /// </summary>
        public static string Beta {
            get {
                return ResourceManager.GetString("Beta", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}R.
        /// </summary>
        public static string BrlAmountFormatString {
            get {
                return ResourceManager.GetString("BrlAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Бразильский реал.
        /// </summary>
        public static string BrlFullName {
            get {
                return ResourceManager.GetString("BrlFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0} BTC.
        /// </summary>
        public static string BtcAmountFormatString {
            get {
                return ResourceManager.GetString("BtcAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Биткоин.
        /// </summary>
        public static string BtcFullName {
            get {
                return ResourceManager.GetString("BtcFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}¥.
        /// </summary>
        public static string CnyAmountFormatString {
            get {
                return ResourceManager.GetString("CnyAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Юань.
        /// </summary>
        public static string CnyFullName {
            get {
                return ResourceManager.GetString("CnyFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Легкий режим.
        /// </summary>
        public static string ComfortableMode {
            get {
                return ResourceManager.GetString("ComfortableMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Просим обратиться в техническую поддержку.
        /// </summary>
        public static string ComponentsNotFoundMessage {
            get {
                return ResourceManager.GetString("ComponentsNotFoundMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдены следующие компоненты:
        ///{0}
        ///Просим обратиться в техническую поддержку..
        /// </summary>
        public static string ComponentsNotFoundMultipleMessage {
            get {
                return ResourceManager.GetString("ComponentsNotFoundMultipleMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Процессор не прошел проверку.
        /// </summary>
        public static string CpuTestsNotPassedMessage {
            get {
                return ResourceManager.GetString("CpuTestsNotPassedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скачайте с официального сайта..
        /// </summary>
        public static string DownloadDotNet {
            get {
                return ResourceManager.GetString("DownloadDotNet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скачивание.
        /// </summary>
        public static string Downloading {
            get {
                return ResourceManager.GetString("Downloading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скачивание Microsoft .NET 4.5.2 .
        /// </summary>
        public static string DownloadingAdditionalFiles {
            get {
                return ResourceManager.GetString("DownloadingAdditionalFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на English.
        /// </summary>
        public static string English {
            get {
                return ResourceManager.GetString("English", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}€.
        /// </summary>
        public static string EurAmountFormatString {
            get {
                return ResourceManager.GetString("EurAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Евро.
        /// </summary>
        public static string EurFullName {
            get {
                return ResourceManager.GetString("EurFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Всё в порядке.
        /// </summary>
        public static string EverythingIsOk {
            get {
                return ResourceManager.GetString("EverythingIsOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вопросы и ответы.
        /// </summary>
        public static string FAQ {
            get {
                return ResourceManager.GetString("FAQ", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полный режим.
        /// </summary>
        public static string FullMode {
            get {
                return ResourceManager.GetString("FullMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы не можете выбрать легкий режим, так как ваша видеокарта не поддерживает его..
        /// </summary>
        public static string GpuLightModeNotSupported {
            get {
                return ResourceManager.GetString("GpuLightModeNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Видеокарта не прошла проверку.
        /// </summary>
        public static string GpuTestsNotPassedMessage {
            get {
                return ResourceManager.GetString("GpuTestsNotPassedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Помощь.
        /// </summary>
        public static string Help {
            get {
                return ResourceManager.GetString("Help", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Через 15 минут простоя.
        /// </summary>
        public static string In15MinutesOfIdleness {
            get {
                return ResourceManager.GetString("In15MinutesOfIdleness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Через 1 час простоя.
        /// </summary>
        public static string In1HourOfIndeness {
            get {
                return ResourceManager.GetString("In1HourOfIndeness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Через 3 часа простоя.
        /// </summary>
        public static string In3HoursOfIndleness {
            get {
                return ResourceManager.GetString("In3HoursOfIndleness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Через 5 минут простоя.
        /// </summary>
        public static string In5MinutesOfIndleness {
            get {
                return ResourceManager.GetString("In5MinutesOfIndleness", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка.
        /// </summary>
        public static string Installing {
            get {
                return ResourceManager.GetString("Installing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка Microsoft .NET 4.5.2.
        /// </summary>
        public static string InstallingAdditionalFiles {
            get {
                return ResourceManager.GetString("InstallingAdditionalFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Система не смогла определить компоненты компьютера. Попробуйте обновить драйвера или обратиться в техническую поддержку..
        /// </summary>
        public static string InvalidCredentials {
            get {
                return ResourceManager.GetString("InvalidCredentials", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}₸.
        /// </summary>
        public static string KztAmountFormatString {
            get {
                return ResourceManager.GetString("KztAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тенге.
        /// </summary>
        public static string KztFullName {
            get {
                return ResourceManager.GetString("KztFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение данных с сервера....
        /// </summary>
        public static string LoadingDataFromServer {
            get {
                return ResourceManager.GetString("LoadingDataFromServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавьте Selbera.Server.exe в исключения антивируса.
        /// </summary>
        public static string MinersDownloadAntivirus {
            get {
                return ResourceManager.GetString("MinersDownloadAntivirus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возможны проблемы с антивирусом или файлами, которые заблокированы.
        /// </summary>
        public static string MinersDownloadFilesInUseOrAntivirus {
            get {
                return ResourceManager.GetString("MinersDownloadFilesInUseOrAntivirus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возможны проблемы с Интернетом, порты 3333 и 80 заблокированы брандмауэром или файлы, которые заблокированы.
        /// </summary>
        public static string MinersDownloadNetworkError {
            get {
                return ResourceManager.GetString("MinersDownloadNetworkError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возможно, антивирус или брандмауэр заблокировали файлы.
        /// </summary>
        public static string MissingMinersBody {
            get {
                return ResourceManager.GetString("MissingMinersBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузить майнеры заново.
        /// </summary>
        public static string MissingMinersButton {
            get {
                return ResourceManager.GetString("MissingMinersButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Майнеры не установлены.
        /// </summary>
        public static string MissingMinersTitle {
            get {
                return ResourceManager.GetString("MissingMinersTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MX${0}.
        /// </summary>
        public static string MxnAmountFormatString {
            get {
                return ResourceManager.GetString("MxnAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Мексиканский песо.
        /// </summary>
        public static string MxnFullName {
            get {
                return ResourceManager.GetString("MxnFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка сети.
        /// </summary>
        public static string NetworkError {
            get {
                return ResourceManager.GetString("NetworkError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Никогда.
        /// </summary>
        public static string Never {
            get {
                return ResourceManager.GetString("Never", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отсутствует соединение с сервером. Просим выполнить эту процедуру позже.
        /// </summary>
        public static string NoServerConnectionMessage {
            get {
                return ResourceManager.GetString("NoServerConnectionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Система обнаружила устаревшие драйвера на видеокарте. Рекомендуем обновить их.
        /// </summary>
        public static string OldDriverBody {
            get {
                return ResourceManager.GetString("OldDriverBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ваша видеокарта работает не на полную мощность.
        /// </summary>
        public static string OldDriverTitle {
            get {
                return ResourceManager.GetString("OldDriverTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновите Windows для повышения эффективности на Вашей видеокарте. Если обновления нырнули (не приходят) - попробуйте перезагрузиться несколько раз.
        ///
        ///Если не помогает - запустите ваш Windows Update от Admin од-ми командой:
        ///
        ///rundll32.exe pnpclean.dll,RunDLL_PnpClean /DRIVERS /MAXCLEAN
        ///.
        /// </summary>
        public static string OldWindowsBody {
            get {
                return ResourceManager.GetString("OldWindowsBody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Windows устарел.
        /// </summary>
        public static string OldWindowsTitle {
            get {
                return ResourceManager.GetString("OldWindowsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Работает только на указанных графических ядрах.
        /// </summary>
        public static string OnlyOnTheseArchitectures {
            get {
                return ResourceManager.GetString("OnlyOnTheseArchitectures", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открыть.
        /// </summary>
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пауза.
        /// </summary>
        public static string Pause {
            get {
                return ResourceManager.GetString("Pause", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 1 час.
        /// </summary>
        public static string Pause1Hour {
            get {
                return ResourceManager.GetString("Pause1Hour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 2 часа.
        /// </summary>
        public static string Pause2Hours {
            get {
                return ResourceManager.GetString("Pause2Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 30 мин.
        /// </summary>
        public static string Pause30Minutes {
            get {
                return ResourceManager.GetString("Pause30Minutes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 4 часа.
        /// </summary>
        public static string Pause4Hours {
            get {
                return ResourceManager.GetString("Pause4Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 8 часов.
        /// </summary>
        public static string Pause8Hours {
            get {
                return ResourceManager.GetString("Pause8Hours", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пауза.
        /// </summary>
        public static string Paused {
            get {
                return ResourceManager.GetString("Paused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на До следующего включения.
        /// </summary>
        public static string PauseIndefinitely {
            get {
                return ResourceManager.GetString("PauseIndefinitely", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В день.
        /// </summary>
        public static string PerDay {
            get {
                return ResourceManager.GetString("PerDay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В месяц.
        /// </summary>
        public static string PerMonth {
            get {
                return ResourceManager.GetString("PerMonth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выйти.
        /// </summary>
        public static string Quit {
            get {
                return ResourceManager.GetString("Quit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Готово.
        /// </summary>
        public static string Ready {
            get {
                return ResourceManager.GetString("Ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}₽.
        /// </summary>
        public static string RubAmountFormatString {
            get {
                return ResourceManager.GetString("RubAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рубли.
        /// </summary>
        public static string RubFullName {
            get {
                return ResourceManager.GetString("RubFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Русский.
        /// </summary>
        public static string Russian {
            get {
                return ResourceManager.GetString("Russian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы включили двухфакторную авторизацию, но не ввели код..
        /// </summary>
        public static string SecretRequired {
            get {
                return ResourceManager.GetString("SecretRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Компьютер не прошел проверку.
        /// </summary>
        public static string TestsNotPassedMessage {
            get {
                return ResourceManager.GetString("TestsNotPassedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ₺{0}.
        /// </summary>
        public static string TryAmountFormatString {
            get {
                return ResourceManager.GetString("TryAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Турецкая лира.
        /// </summary>
        public static string TryFullName {
            get {
                return ResourceManager.GetString("TryFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Включить и осталось.
        /// </summary>
        public static string TurnOn {
            get {
                return ResourceManager.GetString("TurnOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ₴{0}.
        /// </summary>
        public static string UahAmountFormatString {
            get {
                return ResourceManager.GetString("UahAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Гривна.
        /// </summary>
        public static string UahFullName {
            get {
                return ResourceManager.GetString("UahFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Непредвиденная ошибка, свяжитесь в поддержкой..
        /// </summary>
        public static string UnknownErrorMessage {
            get {
                return ResourceManager.GetString("UnknownErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновить драйвер.
        /// </summary>
        public static string UpdateDriverButton {
            get {
                return ResourceManager.GetString("UpdateDriverButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обновить Windows.
        /// </summary>
        public static string UpdateWindowsButton {
            get {
                return ResourceManager.GetString("UpdateWindowsButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ${0}.
        /// </summary>
        public static string UsdAmountFormatString {
            get {
                return ResourceManager.GetString("UsdAmountFormatString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на USD.
        /// </summary>
        public static string UsdFullName {
            get {
                return ResourceManager.GetString("UsdFullName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Работает.
        /// </summary>
        public static string Working {
            get {
                return ResourceManager.GetString("Working", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В фоне.
        /// </summary>
        public static string WorkingInBackground {
            get {
                return ResourceManager.GetString("WorkingInBackground", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Происходит майнинг XMR. Остальные монеты отключены для увеличения отзывчивости компьютера до перезагрузки.
        /// </summary>
        public static string WorkingInBackgroundMessage {
            get {
                return ResourceManager.GetString("WorkingInBackgroundMessage", resourceCulture);
            }
        }
    }
}
#pragma warning restore 1591
