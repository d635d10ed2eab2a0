/*
 * Handler of the card events (DistributeCard.Distributed, DistributeCard2.Distributed).
 */
public delegate void CardEventHandler(object sender, CardEventArgs e);
