/*
 * Kinds of in-game notice. The value is passed as IngameNotifyController.Show's repeat count, so an
 * information notice (INFO = 1) scrolls across once.
 */
public enum LANGUAGE_NOTIFY
{
    INFO = 1
}
