/*
 * Holds a size.x by size.y grid of letter blocks that the player reorders by swapping pairs. Awake
 * gives each child block its solved cell in child order and registers StartPuzzle on
 * startPuzzleEvent; Start then scrambles the grid while interaction is still off. After
 * StartPuzzle enables the blocks, one click selects a block and a click on another block swaps
 * their cells, grid slots and local positions. Every swap is followed by a check of whether all
 * blocks are back in their solved cells. Completion disables the blocks, removes the Puzzle game
 * state and runs the attached SceneEvent if there is one.
 */
using UnityEngine;

public class GardenPuzzle : MonoBehaviour
{
    public GameObject skipButton;

    [SerializeField] private Vector2Int size = new Vector2Int(4, 4);

    /// <summary>
    /// The block picked by the first click of a pair, or null when none is waiting.
    /// </summary>
    private LetterBlock selectedBlock = null;
    /// <summary>
    /// Indexed by current cell, and kept in step with each block's position field on every swap.
    /// </summary>
    private LetterBlock[,] letterBlocks;

    public EventDispatcherReference startPuzzleEvent;
    private SceneEvent onCompleteEvent;

    [SerializeField] private AudioClip puzzleStartedSFX;
    [SerializeField] private AudioClip puzzleCompletedSFX;
    [SerializeField] private AudioClip blockMoveSFX;

    private void Awake()
    {
        onCompleteEvent = this.GetComponent<SceneEvent>();

        this.letterBlocks = new LetterBlock[size.x, size.y];

        int letterIndex = 0;

        LetterBlock[] letterBlocks = GetComponentsInChildren<LetterBlock>();

        //Create the grid of letterBlocks
        for (int x = 0; x < size.x; x++)
        {
            for (int y = 0; y < size.y; y++)
            {
                // Child order fills y first within each x: in a 4 by 4 grid, child index 5 gets
                // cell (1,1). At least size.x times size.y LetterBlock children are needed.
                LetterBlock letter = letterBlocks[letterIndex];

                letter.position = new Vector2Int(x, y);
                letter.correctPosition = new Vector2Int(x, y);
                this.letterBlocks[x, y] = letter;
                letterIndex++;

            }
        }
        if(skipButton)
        {
            skipButton.SetActive(false);
        }
        // Registered here and removed in OnDestroy, so the handler lasts as long as this object.
        startPuzzleEvent.AddEvent(StartPuzzle);
    }
    private void OnDestroy()
    {

        startPuzzleEvent.RemoveEvent(StartPuzzle);

    }

    private void Start()
    {

        //Shuffle/Scramble letterBlocks
        for (int x = 0; x < size.x; x++)
        {

            for (int y = 0; y < size.y; y++)
            {

                Vector2Int originalPosition = new Vector2Int(x, y);
                // The random cell can be the current one; then both blocks are the same object and
                // the swap leaves it in place.
                Vector2Int randomPosition = new Vector2Int(UnityEngine.Random.Range(0, size.x), UnityEngine.Random.Range(0, size.y));

                LetterBlock originalBlock = letterBlocks[originalPosition.x, originalPosition.y];
                LetterBlock replacementBlock = letterBlocks[randomPosition.x, randomPosition.y];

                originalBlock.position = randomPosition;
                replacementBlock.position = originalPosition;

                //Update the grid with the swapped blocks
                letterBlocks[originalPosition.x, originalPosition.y] = replacementBlock;
                letterBlocks[randomPosition.x, randomPosition.y] = originalBlock;

                //Swap the blocks on screen
                Vector3 originalBlockLocalPosition = originalBlock.transform.localPosition;
                originalBlock.transform.localPosition = replacementBlock.transform.localPosition;
                replacementBlock.transform.localPosition = originalBlockLocalPosition;

            }
        }
    }

    public void StartPuzzle()
    {

        foreach (LetterBlock letterBlock in letterBlocks)
        {
            letterBlock.EnableInteraction();
        }
        if(skipButton)
        {
            if(Debug.isDebugBuild)
            {
                skipButton.SetActive(true);
            }
            else
            {
                skipButton.SetActive(false);
            }
        }
        AudioManager.PlayClip(puzzleStartedSFX);
        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.AddGameState, GameState.Puzzle);

    }

    public void OnBlockClick(LetterBlock block)
    {

        if (selectedBlock == null)
        {

            selectedBlock = block;
            selectedBlock.SetSelected(true);
            return;

        }

        // Clicking the selected block again cancels the selection without swapping.
        if (selectedBlock == block)
        {

            selectedBlock.SetSelected(false);
            selectedBlock = null;
            return;

        }

        LetterBlock firstBlock = block;
        LetterBlock secondBlock = selectedBlock;

        Vector2Int firstBlockPosition = firstBlock.position;
        Vector2Int secondBlockPosition = secondBlock.position;

        firstBlock.position = secondBlockPosition;
        secondBlock.position = firstBlockPosition;

        letterBlocks[firstBlockPosition.x, firstBlockPosition.y] = secondBlock;
        letterBlocks[secondBlockPosition.x, secondBlockPosition.y] = firstBlock;

        Vector3 firstBlockLocalPosition = firstBlock.transform.localPosition;

        firstBlock.transform.localPosition = secondBlock.transform.localPosition;
        secondBlock.transform.localPosition = firstBlockLocalPosition;

        // selectedBlock is still the earlier block here. Clearing its flag before calling
        // OnPointerExit lets that call restore its default material.
        selectedBlock.SetSelected(false);
        selectedBlock.OnPointerExit(null);
        selectedBlock = null;

        CheckCompletion();

    }

    private void CheckCompletion()
    {

        foreach (LetterBlock block in letterBlocks)
        {

            // One block away from its solved cell ends the check, so only a full match reaches
            // Complete.
            if (block.position != block.correctPosition)
            { return; }

        }

        Complete();

    }

    public void Complete()
    {
        foreach (LetterBlock letterBlock in letterBlocks)
        {
            letterBlock.DisableInteraction();
        }
        if(skipButton)
        {
            skipButton.SetActive(false);
        }
        AudioManager.PlayClip(puzzleCompletedSFX);
        AbstractMessenger<SystemMessages>.Broadcast<GameState>(SystemMessages.RemoveGameState, GameState.Puzzle);

        onCompleteEvent?.Execute();
    }

}
