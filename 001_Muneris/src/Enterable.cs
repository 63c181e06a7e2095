/*
 * Contract for anything customers can enter: list every entrance point, or only the currently
 * available ones.
 */
using System.Collections.Generic;

public interface Enterable{
	List<EntrancePoint> getEntrancePoints();
	List<EntrancePoint> getAvailableEntrancePoints();
}
