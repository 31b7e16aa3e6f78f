/*
 * How a character or torch is obtained. Milestone items unlock at a distance (CSV/Milestones) and can be
 * rented or earned by watching ads (cost = number of ads); IAP items are bought; Subscription items come
 * with the VIP subscription.
 */
public enum PurchaseType {
	Milestone = 0,
	IAP = 1,
	Subscription = 2
}
