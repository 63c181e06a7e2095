public enum RewardType{
	HenShout,
	Online,
	Offline,
	Satisfaction,
}
