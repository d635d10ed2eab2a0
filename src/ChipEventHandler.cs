/*
 * Handler of the chip events (ChipController.MoveChipDone, raised when a chip has reached its place).
 */
public delegate void ChipEventHandler(object sender, System.EventArgs e);
