// an object CCameraManager updates after the cameras moved (AddUpdateAfter/RemoveUpdateAfter)
public interface IOnDemandUpdate
{
    void UpdateOnDemand();
}
