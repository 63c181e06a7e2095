public enum RewardType{
	HenShout,
	Online = HenShout,	// the customers' bonus coins are the hen-shout coins (CoinsRewardCreator makes coins only for HenShout)
	Offline,
	Satisfaction,
}
